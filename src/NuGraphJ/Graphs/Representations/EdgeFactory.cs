/*
 * Builds an Edge for IEdgeFactory callers, with source as Vertex1 and target as Vertex2. Each call
 * makes a new object, so two calls with the same pair give parallel edges, not a duplicate.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    /// <summary>
    /// This is an edge factory class implementation specialized
    /// to create objects of the <see cref="Edge"/> class.
    /// </summary>
    public sealed class EdgeFactory<TVertex>: IEdgeFactory<TVertex, Edge<TVertex>>
    {
        /// <summary>
        /// Creates a default edge connecting two vertices.
        /// </summary>
        /// <param name="source">The edge's source.</param>
        /// <param name="target">The edge's target.</param>
        /// <returns>A newly created edge.</returns>
        public Edge<TVertex> CreateEdge(TVertex source, TVertex target)
        {
            return new Edge<TVertex>(source, target);
        }
    }
}
