/*
 * Serves as the common base for graph algorithms: it stores the graph they visit and forwards a
 * cancellation token to the computation base it derives from.
 */
using System;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms
{
    /// <summary>
    /// A base class for implementation of graph algorithms on directed and undirected
    /// graphs that support cancellation.
    /// </summary>
    /// <typeparam name="TGraph">The type of graph visited by the algorithm.
    /// Must implement the IGraph{TVertex, TEdge} interface.</typeparam>
    /// <typeparam name="TVertex">The vertex type of the visited graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the visited graph.</typeparam>
    public abstract class GraphAlgorithmBase<TGraph, TVertex, TEdge> :
        NgComputationBase,
        IGraphAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The token goes to the computation base, and a null graph is rejected before it is
        /// stored.
        /// </summary>
        protected GraphAlgorithmBase(TGraph visitedGraph, NgCancellationToken cancelToken)
            : base(cancelToken)
        {
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");
            this.visitedGraph = visitedGraph;
        }

        /// <summary>
        /// Gets the graph to be visited by this algorithm.
        /// </summary>
        public TGraph VisitedGraph
        {
            get { return this.visitedGraph; }
        }

        /// <summary>
        /// The graph is set once in the constructor, and VisitedGraph only ever returns this value.
        /// </summary>
        private TGraph visitedGraph;
    }
}
