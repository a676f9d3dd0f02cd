/*
 * Edge predicate that holds for self-loops, judged only from the edge's own two endpoints without
 * any graph.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over an edge that holds true if
    /// the edge is a self edge.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public class SelfEdgePredicate<TVertex, TEdge> :
        IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region IEdgePredicate<TVertex,TEdge> Members

        /// <summary>
        /// Tests if the given edge is a self edge.
        /// </summary>
        /// <param name="e">the edge to test</param>
        /// <returns>True if one of the vertices of e equals the other,
        /// false otherwise.</returns>
        public bool Test(TEdge e)
        {
            // Equals is called on Vertex1, so it must be non-null; because both endpoints are
            // compared directly, their order does not matter.
            return e.Vertex1.Equals(e.Vertex2);
        }

        #endregion
    }
}
