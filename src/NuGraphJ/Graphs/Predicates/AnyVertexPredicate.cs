/*
 * Vertex predicate whose Test returns true for every input, null included, without ever inspecting
 * the vertex, so a filter built on it keeps all vertices.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over a vertex that holds for any arbitrary vertex.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    public sealed class AnyVertexPredicate<TVertex> : IVertexPredicate<TVertex>
    {
        #region IVertexPredicate<TVertex> Members

        public bool Test(TVertex vertex)
        {
            return true;
        }
        #endregion
    }
}
