/*
 * Detects self-loops by comparing an edge's two end vertices with Equals. The vertex type's
 * equality decides the answer, and edge direction plays no part.
 */
using System;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that determines whether an edge in a graph is a self-edge.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type of the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    public class SelfEdgePredicate<TVertex, TEdge> : IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region IPredicate<E> Members

        /// <summary>
        /// Returns <c>true</c> if <paramref name="e"/> is a self-edge, that is, both its
        /// source and target vertices are the same vertex.
        /// </summary>
        /// <param name="e">An edge.</param>
        public bool Test(TEdge e)
        {
            // The order of Vertex1 and Vertex2 does not matter here. Two distinct vertex objects
            // still count as a loop when the vertex type's Equals says they are equal.
            return e.Vertex1.Equals(e.Vertex2);
        }

        #endregion
    }
}
