/*
 * Vertex predicate backed by a caller-supplied dictionary: a vertex passes when it is a key,
 * whatever value it maps to.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over a vertex that holds if the vertex appears as a
    /// key in a given dictionary.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TValue">the type of the dictionary values</typeparam>
    public sealed class InDictionaryVertexPredicate<TVertex, TValue> :
        IVertexPredicate<TVertex>
    {
        /// <summary>
        /// The reference is kept, not a copy, so keys added or removed after construction change
        /// later results.
        /// </summary>
        private IDictionary<TVertex, TValue> dictionary;

        public InDictionaryVertexPredicate(IDictionary<TVertex, TValue> dictionary)
        {
            this.dictionary = dictionary;
        }

        #region IVertexPredicate<IVertex> Members

        /// <summary>
        /// Tests if the given vertex is in the dictionary.
        /// </summary>
        /// <param name="v">the vertex to test</param>
        /// <returns>True if the given dictionary contains the vertex,
        /// false otherwise.</returns>
        public bool Test(TVertex v)
        {
            // Uses the dictionary's own key comparison; on a Dictionary, a null key makes
            // ContainsKey throw ArgumentNullException.
            return dictionary.ContainsKey(v);
        }

        #endregion
    }
}
