/*
 * Vertex predicate that holds when a vertex has no outgoing edges in a directed graph given at
 * construction and kept by reference.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over a vertex that holds true if the given vertex
    /// is a sink in a directed graph, i.e. the out-degree of the vertex is zero.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public sealed class SinkVertexPredicate<TVertex, TEdge> :
        IVertexPredicate<TVertex>
        where TEdge : IEdge<TVertex>
    {
        private IDirectedAdjacencyListGraph<TVertex, TEdge> visitedGraph;

        public SinkVertexPredicate(IDirectedAdjacencyListGraph<TVertex, TEdge> visitedGraph)
        {
            // The graph is required; null throws at construction.
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");
            this.visitedGraph = visitedGraph;
        }

        #region IVertexPredicate<IVertex> Members

        /// <summary>
        /// Tests if the given vertex is a sink in the graph.
        /// </summary>
        /// <param name="v">the vertex to test</param>
        /// <returns>True if the out degree of the vertex is zero, false otherwise.</returns>
        public bool Test(TVertex v)
        {
            // Only out-degree is checked, so a vertex with incoming edges can still be a sink, and
            // an isolated vertex is also a sink.
            return visitedGraph.OutDegree(v) == 0;
        }

        #endregion
    }
}
