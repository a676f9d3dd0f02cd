using System;
using System.Collections.Generic;
using System.Linq;

namespace i2.Notebook.NuGraphJ.Collections
{
    /// <summary>
    /// List operations over any IList, so callers can pass List or array alike.
    /// </summary>
    public static class NgList
    {
        /// <summary>
        /// Sorts the whole list. The sort is stable: items the comparer finds equal keep their
        /// order.
        /// </summary>
        public static void Sort<T>(IList<T> list, IComparer<T> comparer)
        {
            Sort(list, 0, list.Count, comparer);
        }

        /// <summary>
        /// Stable sort of the count items starting at index; the rest of the list keeps its order.
        /// </summary>
        public static void Sort<T>(IList<T> list, int index, int count, IComparer<T> comparer)
        {
            T[] sorted = list.Skip(index).Take(count).OrderBy(item => item, comparer).ToArray();
            for (int i = 0; i < sorted.Length; i++)
                list[index + i] = sorted[i];
        }

        public static void RemoveAt<T>(IList<T> list, int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Reverses the list in place.
        /// </summary>
        public static void Reverse<T>(IList<T> list)
        {
            for (int i = 0, j = list.Count - 1; i < j; i++, j--)
            {
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        public static void AddRange<T>(IList<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
                list.Add(item);
        }

        /// <summary>
        /// The index of the first item that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(IList<T> list, Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The first item that matches, or default(T).
        /// </summary>
        public static T Find<T>(IList<T> list, Predicate<T> match)
        {
            int index = FindIndex(list, match);
            return index < 0 ? default(T) : list[index];
        }

        public static List<T> FindAll<T>(IList<T> list, Predicate<T> match)
        {
            return new List<T>(NgCollectionUtilities.FindWhere(list, match));
        }
    }
}
