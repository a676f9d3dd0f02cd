/*
 * Marks a vertex as a sink when it has no outgoing edges in a directed graph, asking the graph for
 * the out-degree on each call. Incoming edges are ignored, so isolated vertices also count as
 * sinks.
 */
using System;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that tests whether or not a vertex in a directed graph is a sink. 
    /// A vertex is called sink if it has no out edges.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type of the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    public sealed class SinkVertexPredicate<TVertex, TEdge> : IVertexPredicate<TVertex>
        where TEdge : IEdge<TVertex>
    {
        IDirectedAdjacencyListGraph<TVertex, TEdge> visitedGraph;

        /// <summary>
        /// Creates a <see cref="SinkVertexPredicate"/> with the given <paramref name="visitedGraph"/>.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        public SinkVertexPredicate(IDirectedAdjacencyListGraph<TVertex, TEdge> visitedGraph)
        {
            // A null graph is rejected at construction so that Test needs no check of its own.
            if (visitedGraph == null)
            {
                throw new ArgumentNullException("visitedGraph");
            }
            this.visitedGraph = visitedGraph;
        }

        #region IPredicate<TVertex> Members

        /// <summary>
        /// Returns <c>true</c> if the vertex <paramref name="v"/> has no out edges.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public bool Test(TVertex v)
        {
            // A vertex with two incoming and zero outgoing edges gives true. A vertex with one
            // outgoing edge gives false, however many edges come in.
            return visitedGraph.OutDegree(v) == 0;
        }

        #endregion
    }
}
