/*
 * Turns a two-argument function into an IComparer<T>, so a lambda can be passed to sorts such as
 * NgArray.SortArray. Compare returns the function's result unchanged: negative, zero or positive.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ
{
    public class NgFunctionalComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _compareFunction;

        public static IComparer<T> Create(Func<T, T, int> compareFunction)
        {
            return new NgFunctionalComparer<T>(compareFunction);
        }

        public NgFunctionalComparer(Func<T, T, int> compareFunction)
        {
            _compareFunction = compareFunction;
        }

        public int Compare(T x, T y)
        {
            return _compareFunction(x, y);
        }
    }
}
