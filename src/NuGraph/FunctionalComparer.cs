using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph
{
    /// <summary>
    /// Adapts a comparison delegate to IComparer so it can be passed to sorting methods.
    /// </summary>
    public class FunctionalComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> mCompareFunction;

        public FunctionalComparer(Func<T, T, int> compareFunction)
        {
            mCompareFunction = compareFunction;
        }

        public int Compare(T x, T y)
        {
            return mCompareFunction(x, y);
        }
    }
}
