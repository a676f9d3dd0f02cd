/*
 * Vertex predicate that holds when a vertex has no incoming and no outgoing edges in a
 * bidirectional graph; the graph is kept by reference, so later changes to it affect results.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over a vertex that holds if the given vertex
    /// is isolated in a graph, i.e. the in- and out-degree of the vertex
    /// are zero.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public sealed class IsolatedVertexPredicate<TVertex, TEdge> :
        IVertexPredicate<TVertex>
        where TEdge : IEdge<TVertex>
    {
        private IBidirectionalAdjacencyListGraph<TVertex, TEdge> visitedGraph;

        public IsolatedVertexPredicate(IBidirectionalAdjacencyListGraph<TVertex, TEdge> visitedGraph)
        {
            this.visitedGraph = visitedGraph;
        }

        #region IVertexPredicate<IVertex> Members

        /// <summary>
        /// Tests if the given vertex is isolated on the graph.
        /// </summary>
        /// <param name="v">the vertex to test.</param>
        /// <returns>True if the in and the out degree of the vertex is zero,
        /// false otherwise.</returns>
        public bool Test(TVertex v)
        {
            // Both degrees must be zero, and OutDegree is asked only when InDegree is already 0.
            // Example: a vertex with in-degree 0 and out-degree 2 fails.
            return visitedGraph.InDegree(v) == 0 && visitedGraph.OutDegree(v) == 0;
        }

        #endregion
    }
}
