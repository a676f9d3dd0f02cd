/*
 * Extension methods over enumerable collections: filtering by a predicate object or delegate,
 * concatenation, first item, and an indexer function over a dictionary. The sequence methods are
 * lazy, so arguments are read only when the result is enumerated.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Collections
{
    /// <summary>
    /// Utility methods over collections.
    /// </summary>
    public static class CollectionUtilities
    {
        /// <summary>
        /// Yields the items of <paramref name="collection"/> for which the predicate holds.
        /// </summary>
        public static IEnumerable<T> FindWhere<T>(this IEnumerable<T> collection, IPredicate<T> predicate)
        {
            return FindWhere(collection, new Predicate<T>(predicate.Test));
        }

        /// <summary>
        /// Yields the items of <paramref name="collection"/> for which the predicate holds.
        /// </summary>
        public static IEnumerable<T> FindWhere<T>(this IEnumerable<T> collection, Predicate<T> predicate)
        {
            foreach (T item in collection)
            {
                if (predicate(item))
                    yield return item;
            }
        }

        /// <summary>
        /// Yields the items of <paramref name="collection1"/> and then those of
        /// <paramref name="collection2"/>.
        /// </summary>
        public static IEnumerable<T> Concatenate<T>(this IEnumerable<T> collection1, IEnumerable<T> collection2)
        {
            foreach (T item in collection1)
                yield return item;
            foreach (T item in collection2)
                yield return item;
        }

        /// <summary>
        /// Yields every item of <paramref name="collection1"/> and then the items of
        /// <paramref name="collection2"/> for which <paramref name="predicate2"/> holds.
        /// </summary>
        public static IEnumerable<T> Concatenate<T>(this IEnumerable<T> collection1, IEnumerable<T> collection2, Predicate<T> predicate2)
        {
            foreach (T item in collection1)
                yield return item;
            foreach (T item in collection2)
            {
                if (predicate2(item))
                    yield return item;
            }
        }

        /// <summary>
        /// Returns the first item, or default(T) for an empty collection.
        /// </summary>
        public static T FindFirst<T>(this IEnumerable<T> collection)
        {
            foreach (T item in collection)
                return item;
            return default(T);
        }

        /// <summary>
        /// Returns a function that looks a key up in <paramref name="dictionary"/>, so later
        /// changes to the dictionary are seen.
        /// </summary>
        public static Func<TKey, TValue> GetIndexer<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
        {
            return delegate(TKey key) { return dictionary[key]; };
        }
    }
}
