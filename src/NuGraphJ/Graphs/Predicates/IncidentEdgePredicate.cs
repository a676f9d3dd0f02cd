/*
 * Edge predicate that holds when either endpoint of an edge equals a vertex fixed at construction;
 * it reads the edge's own Vertex1 and Vertex2, so direction is ignored.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over an edge that holds true if the edge
    /// is incident to the given vertex.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertices</typeparam>
    /// <typeparam name="TEdge">the type of the edges</typeparam>
    public class IncidentEdgePredicate<TVertex, TEdge> :
        IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private TVertex vertex;

        /// <summary>
        /// Creates a predicate over a given vertex.
        /// </summary>
        /// <param name="v">the vertex</param>
        public IncidentEdgePredicate(TVertex v)
        {
            // A null vertex is rejected, so the stored vertex is never null.
            if (v == null)
                throw new ArgumentNullException("v");
            vertex = v;
        }

        #region IEdgePredicate Members

        /// <summary>
        /// Tests if the given edge is incident to the vertex.
        /// </summary>
        /// <param name="e">the edge to test</param>
        /// <returns>True if one of the vertices of e equals the given vertex,
        /// false otherwise.</returns>
        public bool Test(TEdge e)
        {
            // Equals is called on the edge's endpoints, so they must be non-null; a self-loop on
            // the vertex matches, and the second comparison runs only when the first fails.
            if (e.Vertex1.Equals(vertex) || e.Vertex2.Equals(vertex))
                return true;
            else
                return false;
        }
        #endregion
    }
}
