using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Computations;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// Algorithm which computes vertex centralities of a vertex-list graph.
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
    public class DegreeCentralityAlgorithm<TGraph, TVertex, TEdge>
        : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Members

        private Func<TEdge, double> mEdgeWeight;

        private Dictionary<TVertex, double> mCentrality;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the function that maps edge to its weight.
        /// </summary>
        public Func<TEdge, double> EdgeWeights
        {
            get { return mEdgeWeight; }
        }

        /// <summary>
        /// Returns the dictionary which stores vertex centralities.
        /// </summary>
        public Dictionary<TVertex, double> VertexCentralities
        {
            get { return mCentrality; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a degree centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        public DegreeCentralityAlgorithm(TGraph visitedGraph, Dictionary<TVertex, double> centrality)
            : this(visitedGraph, centrality, (Func<TEdge, double>)null)
        {
        }

        /// <summary>
        /// Constructs a degree centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeWeight">
        /// Function which maps an edge to its weight.
        /// </param>
        public DegreeCentralityAlgorithm(TGraph visitedGraph, Dictionary<TVertex, double> centrality, Func<TEdge, double> edgeWeight)
            : this(visitedGraph, centrality, edgeWeight, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Constructs a degree centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeWeight">
        /// Function which maps an edge to its weight.
        /// </param>
        /// <param name="cancelToken">
        /// The cancellation token.
        /// </param>
        public DegreeCentralityAlgorithm(TGraph visitedGraph, Dictionary<TVertex, double> centrality, Func<TEdge, double> edgeWeight, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mCentrality = centrality;
            mEdgeWeight = edgeWeight;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Does the actual job.
        /// </summary>
        protected override void InternalCompute()
        {
            // Integer percent progress. VertexCount is never 0 inside the loop, so the division is
            // defined.
            int doneVer = 0;
            if (this.mEdgeWeight == null)
            {
                foreach (TVertex v in this.VisitedGraph.Vertices)
                {
                    // The unweighted degree is the number of adjacent edges as counted by
                    // AdjDegree.
                    mCentrality[v] = this.VisitedGraph.AdjDegree(v);
                    OnProgressChanged((100 * (++doneVer)) / this.VisitedGraph.VertexCount);
                }
            }
            else
            {
                double degree, weight;
                foreach (TVertex v in this.VisitedGraph.Vertices)
                {
                    // The weighted degree is the sum of the weights of the adjacent edges.
                    // Negative weights are summed as they are, so the result can be below zero.
                    degree = 0.0;
                    foreach (TEdge e in this.VisitedGraph.AdjEdges(v))
                    {
                        weight = this.mEdgeWeight(e);
                        degree += weight;
                    }
                    mCentrality[v] = degree;
                    OnProgressChanged((100 * (++doneVer)) / this.VisitedGraph.VertexCount);
                }
            }
        }
        #endregion
    }
}
