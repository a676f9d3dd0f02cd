/*
 * Orders keys by the values a dictionary maps them to, in ascending or reversed order.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {

	public sealed class NgDictionaryComparer<TKey, TValue> : IComparer<TKey> where TValue : IComparable {
		private readonly IDictionary<TKey, TValue> mDictionary;
		private bool mReverseComparison;
		
		public NgDictionaryComparer(IDictionary<TKey, TValue> dictionary)
			: this(dictionary, false) {}
		
		public NgDictionaryComparer(IDictionary<TKey, TValue> dictionary, bool reverseComparison) {
			mDictionary = dictionary;
			mReverseComparison = reverseComparison;
		}
		
		public int Compare(TKey x, TKey y) {
			// Both keys must be in the dictionary; for values {a:3, b:5}, Compare(a, b) is
			// negative, and it is positive when reversed.
			int val = mDictionary[x].CompareTo(mDictionary[y]);
			if (mReverseComparison) {
				val = -val;
			}
			return val;
		}
		
		public bool Equals(TKey x, TKey y) {
			return x.Equals(y);
		}
		
		public int GetHashCode(TKey x) {
			return mDictionary[x].GetHashCode();
		}
	}
}
