/*
 * Compares two values with their own CompareTo, so any IComparable<T> type can be passed where an
 * IComparer<T> is needed.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {

	public class NgComparer<T> : IComparer<T> where T : IComparable<T> {
		public NgComparer() {}
		
		public int Compare(T x, T y) {
			int val = (x.CompareTo(y));
			return val;
		}
	}
}
