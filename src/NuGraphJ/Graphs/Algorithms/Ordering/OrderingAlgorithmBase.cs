/*
 * Keeps a list of the graph's vertices, copied in the graph's enumeration order, which derived
 * algorithms reorder by calling ApplyVertexOrdering with a comparer. VertexRank then maps each
 * vertex to its position in that list.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Ordering
{
    public abstract class OrderingAlgorithmBase<TGraph,TVertex,TEdge> : GraphAlgorithmBase<TGraph,TVertex,TEdge> where TGraph : IVertexListGraph<TVertex,TEdge>, IUndirectedAdjacencyListGraph<TVertex,TEdge> where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> mEdgeWeight;
        private readonly List<TVertex> mOrderedVertices;

        public Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }

        /// <summary>
        /// Builds a new dictionary on every read; for the order [c, a, b] it gives c→0, a→1, b→2.
        /// </summary>
        public Dictionary<TVertex,int> VertexRank
        {
            get
            {
                int rank = 0;
                var _vertexRank = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
                foreach (TVertex v in mOrderedVertices)
                    _vertexRank[v] = rank++;
                return _vertexRank;
            }
        }

        public List<TVertex> OrderedVertices
        {
            get { return mOrderedVertices; }
        }

        protected OrderingAlgorithmBase(TGraph visitedGraph, Func<TEdge, double> edgeWeight, 
            NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeight = edgeWeight;
            // If no sort is applied, as when Fiedler ordering skips graphs of two or fewer
            // vertices, the graph's own order stays.
            mOrderedVertices = new List<TVertex>(visitedGraph.Vertices);
        }

        protected void ApplyVertexOrdering(IComparer<TVertex> vertexComparer)
        {
            // List.Sort is unstable, so vertices the comparer calls equal may end up in any
            // relative order.
            mOrderedVertices.Sort(vertexComparer);
        }

        protected double GetEdgeWeight(TEdge e)
        {
            // With no weight function, every edge counts as weight 1.0.
            if (mEdgeWeight != null)
                return mEdgeWeight(e);
            else
                return 1.0;
        }
    }
}
