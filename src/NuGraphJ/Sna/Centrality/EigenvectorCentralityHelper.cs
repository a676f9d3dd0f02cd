using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// Helper class that can be used in Eigenvector centrality computation.
    /// </summary>
    /// <typeparam name="TGraph">
    /// Type of the vertex-list graph.
    /// </typeparam>
    /// <typeparam name="TVertex">
    /// Type of the vertices.
    /// </typeparam>
    /// <typeparam name="TEdge">
    /// Type of the edges.
    /// </typeparam>
    public class EigenvectorCentralityHelper<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Members

        private TGraph mVisitedGraph;

        private Func<TEdge, double> mEdgeWeights;

        private List<TVertex> mVertices;

        private Dictionary<TVertex, int> mVertexIds;

        private double mShiftA;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the helper.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="edgeWeights">
        /// Function which maps an edge to its weight.
        /// </param>
        public EigenvectorCentralityHelper(TGraph visitedGraph, Func<TEdge, double> edgeWeights)
        {
            mVisitedGraph = visitedGraph;
            mEdgeWeights = edgeWeights;
            mVertices = new List<TVertex>(mVisitedGraph.VertexCount);
            mVertexIds = new Dictionary<TVertex, int>(mVisitedGraph.VertexCount);
            foreach (TVertex v in mVisitedGraph.Vertices)
            {
                mVertices.Add(v);
                // Ids are given in enumeration order, from 0 to n - 1. Dictionary.Add throws if a
                // vertex appears twice.
                mVertexIds.Add(v, mVertexIds.Count);
            }
            mShiftA = GetGershgorinShift();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the graph object.
        /// </summary>
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Returns the count of vertices (nodes/actors).
        /// </summary>
        public int VertexCount
        {
            get { return mVisitedGraph.VertexCount; }
        }

        /// <summary>
        /// Returns list of vertices. Index of each vertex is the "id" of the vertex.
        /// </summary>
        public List<TVertex> Vertices
        {
            get { return mVertices; }
        }

        /// <summary>
        /// Returns dictionary of vertices. Values are indices of the vertices.
        /// </summary>
        public Dictionary<TVertex, int> VertexIds
        {
            get { return mVertexIds; }
        }

        /// <summary>
        /// Gershgorin circle theorem says eigenvalues of a matrix are bounded
        /// by the minimum and maximum row sums of the matrix.
        /// ShiftA is the minimum row sum of the matrix. This ensures that ShiftA + OpA (sort of
        /// shifted adjacency matrix) have non-negative consists. For graphs without negative
        /// edge weights this will ensure a unique dominant solution.
        /// </summary>
        public double ShiftA
        {
            get { return mShiftA; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Computes matrix to vector multiplication of (adjacency matrix * x),
        /// where adjacency matrix A is a symmetric, square real matrix.
        /// </summary>
        public void OpA(int n, double[] x, double[] y)
        {
            for (int i = 0; i < n; ++i)
            {
                y[i] = 0.0;
            }
            for (int i = 0; i < n; ++i)
            {
                TVertex p = mVertices[i];
                foreach (TEdge edge in mVisitedGraph.UEdges(p))
                {
                    // Each undirected edge is listed at both ends. Keeping only the end that is
                    // not Vertex1 adds each edge once, and both symmetric entries are updated
                    // together.
                    if (!edge.Vertex1.Equals(p))
                    {
                        TVertex q = mVisitedGraph.Opposite(edge, p);
                        int j = mVertexIds[q];
                        double weight = GetEdgeWeight(edge);
                        y[i] += weight * x[j];
                        y[j] += weight * x[i];
                    }
                    else if (mVisitedGraph.Opposite(edge, p).Equals(p))
                    {
                        y[i] += GetEdgeWeight(edge) * x[i];
                    }
                }
            }
        }

        /// <summary>
        /// Computes matrix to vector multiplication of ((ShiftA + adjacency matrix) * x),
        /// where (ShiftA + adjacency matrix) is a symmetric, square real matrix.
        /// </summary>
        public void OpShiftA(int n, double[] x, double[] y)
        {
            for (int i = 0; i < n; ++i)
            {
                // The diagonal shift is applied first, so the loop below adds A·x on top of
                // ShiftA·x.
                y[i] = this.mShiftA * x[i];
            }
            for (int i = 0; i < n; ++i)
            {
                TVertex p = mVertices[i];
                foreach (TEdge edge in this.mVisitedGraph.UEdges(p))
                {
                    // This is the same single-count rule as OpA. A self-loop has Vertex1 equal to
                    // p, so it is added to the diagonal, as GetGershgorinShift counts it.
                    if (!edge.Vertex1.Equals(p))
                    {
                        TVertex q = this.mVisitedGraph.Opposite(edge, p);
                        int j = this.mVertexIds[q];
                        double weight = GetEdgeWeight(edge);
                        y[i] += weight * x[j];
                        y[j] += weight * x[i];
                    }
                    else if (this.mVisitedGraph.Opposite(edge, p).Equals(p))
                    {
                        y[i] += GetEdgeWeight(edge) * x[i];
                    }
                }
            }
        }

        public double GetEdgeWeight(TEdge e)
        {
            // With no weight function every edge has weight 1, giving the plain adjacency matrix.
            double result = 1.0;
            if (mEdgeWeights != null)
            {
                result = mEdgeWeights(e);
            }
            return result;
        }
        #endregion

        #region Private Methods

        private double GetGershgorinShift()
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;

            for (int i = 0; i < mVertices.Count; ++i)
            {
                TVertex u = mVertices[i];
                double positive = 0.0;
                double negative = 0.0;
                foreach (TEdge e in this.mVisitedGraph.UEdges(u))
                {
                    TVertex v = this.mVisitedGraph.Opposite(e, u);
                    int v_id = this.mVertexIds[v];
                    double weight = this.GetEdgeWeight(e);
                    // A self-loop contributes to the diagonal; every other edge contributes to the
                    // off-diagonal radius.
                    if (i == v_id)
                        positive += weight;
                    else
                        negative += weight;
                }
                min = Math.Min(min, positive - negative);
                max = Math.Max(max, positive + negative);
            }
            // This is the shift that makes the smallest Gershgorin lower bound non-negative. For
            // example, a vertex with no self-loop and neighbour weights summing to 3 gives min =
            // -3 and a shift of 3.
            double result = (min < 0.0) ? -min : 0.0;
            return result;
        }
        #endregion
    }
}
