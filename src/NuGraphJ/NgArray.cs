/*
 * Helpers for creating, growing and sorting arrays, lists and jagged matrices. The grow methods
 * only lengthen, and a shorter or equal length returns the input as it is. The int and double
 * ResizeArray copy into a new array, so callers must keep the return value, while ResizeArrayList
 * appends to the list it was given.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ
{
    public static class NgArray
    {
        public static T[] CreateArray<T>(int size, Type type)
        {
            var array = new T[size];
            for (int i = 0; i < size; i++)
                array[i] = default(T);
            return array;
        }

        public static List<T> CreateArrayList<T>(int n)
        {
            // Delegates to the overload below with default(T), so the list holds n real entries: n
            // = 3 for int gives [0, 0, 0], not just room for 3.
            var list = CreateArrayList(n, default(T));
            return list;
        }

        public static List<T> CreateArrayList<T>(int n, T initialValue)
        {
            // The constructor argument only reserves capacity, and the loop adds the n entries, so
            // Count equals n afterwards.
            var list = new List<T>(n);
            for (int i = 0; i < n; i++)
                list.Add(initialValue);
            return list;
        }

        public static List<T> ResizeArrayList<T>(List<T> array, int newLength, T initialValue)
        {
            int n = array.Count;
            // Example: a 2-item list resized to 5 gets 3 copies of initialValue appended at
            // indices 2 to 4, and newLength 1 removes nothing.
            if (newLength > n)
            {
                for (int i = n; i < newLength; i++)
                    array.Add(initialValue);
            }
            return array;
        }

        public static int[] ResizeArray(int[] array, int newLength, int initialValue)
        {
            var oldArray = array;
            int oldLength = array.Length;
            if (newLength > oldLength)
            {
                // Example: [4, 7] resized to 4 with initialValue -1 gives a new array [4, 7, -1,
                // -1], and the old array is left unchanged.
                array = new int[newLength];
                for (int i = 0; i < oldLength; i++)
                    array[i] = oldArray[i];
                for (int i = oldLength; i < newLength; i++)
                    array[i] = initialValue;
            }
            return array;
        }

        public static int[][] CreateIntMatrix(int n, int m)
        {
            // Each row is its own array of length m, so writing to one row never changes another.
            var matrix = new int[n][];
            for (int i = 0; i < n; i++)
            {
                var row = new int[m];
                matrix[i] = row;
                for (int j = 0; j < m; j++)
                    row[j] = 0;
            }
            return matrix;
        }


        /// <summary>
        /// Sorts only the length elements starting at index, ascending by default, and leaves the
        /// rest of the array in place.
        /// </summary>
        public static void SortArray(int[] array, int index, int length)
        {
            Array.Sort(array, index, length);
        }

        public static void SortArray(int[] array, int index, int length, IComparer<int> comparer)
        {
            Array.Sort(array, index, length, comparer);
        }

        public static double[] ResizeArray(double[] array, int newLength, double initialValue)
        {
            var oldArray = array;
            int oldLength = array.Length;
            if (newLength > oldLength)
            {
                array = new double[newLength];
                for (int i = 0; i < oldLength; i++)
                    array[i] = oldArray[i];
                for (int i = oldLength; i < newLength; i++)
                    array[i] = initialValue;
            }
            return array;
        }

        public static double[][] CreateDoubleMatrix(int n, int m)
        {
            var matrix = new double[n][];
            for (int i = 0; i < n; i++)
            {
                var row = new double[m];
                matrix[i] = row;
                for (int j = 0; j < m; j++)
                    row[j] = 0;
            }
            return matrix;
        }


        public static void SortArray(double[] array, int index, int length)
        {
            Array.Sort(array, index, length);
        }

        public static void SortArray(double[] array, int index, int length, IComparer<double> comparer)
        {
            Array.Sort(array, index, length, comparer);
        }
    }
}
