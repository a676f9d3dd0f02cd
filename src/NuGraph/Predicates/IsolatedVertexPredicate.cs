/*
 * Tests whether a vertex has neither incoming nor outgoing edges. It needs a bidirectional graph
 * because it asks for InDegree as well as OutDegree. The graph is held by reference, so each Test
 * call sees the graph's current edges.
 */
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that determines whether a vertex in a directed graph is isolated, that is, 
    /// it has no forward or backward neighbors.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    public sealed class IsolatedVertexPredicate<TVertex, TEdge> : IVertexPredicate<TVertex>
    where TEdge : IEdge<TVertex>
    {
        IBidirectionalAdjacencyListGraph<TVertex, TEdge> visitedGraph;

        /// <summary>
        /// Creates an <see cref="IsolatedVertexPredicate"/> with the given <paramref name="visitedGraph"/>.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        public IsolatedVertexPredicate(IBidirectionalAdjacencyListGraph<TVertex, TEdge> visitedGraph)
        {
            this.visitedGraph = visitedGraph;
        }

        #region IPredicate<TVertex> Members

        /// <summary>
        /// Returns <c>true</c> if the vertex has no successors or predecessors.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public bool Test(TVertex v)
        {
            // Both degrees must be zero. A vertex that only receives edges fails the first check,
            // even though it would pass a sink test.
            return visitedGraph.InDegree(v) == 0 && visitedGraph.OutDegree(v) == 0;
        }

        #endregion
    }
}
