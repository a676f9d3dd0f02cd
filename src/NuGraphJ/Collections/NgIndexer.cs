/*
 * Gives each item a position in the order supplied and answers lookups both ways: from position to
 * item through the list, and from item to position through the dictionary. No member changes the
 * contents after construction.
 */
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {
	public sealed class NgIndexer<TItem> : IEnumerable<TItem> {
		private Dictionary<TItem, int> mItemIndex;
		private List<TItem> mItemArray;
		
		public NgIndexer(IEnumerable<TItem> items) {
			mItemIndex = new Dictionary<TItem, int>();
			mItemArray = new List<TItem>();
			foreach (TItem item in items) {
				// The list's Count is read before the item is added, so for a, b, c the stored positions are
				// 0, 1, 2, matching each item's place in the list.
				mItemIndex[item] = mItemArray.Count;
				mItemArray.Add(item);
			}
		}
		
		public TItem this[int k] {
			get {
				return mItemArray[k];
			}
		}
		
		public int IndexOf(TItem item) {
			// Throws KeyNotFoundException for an item that is not present; check Contains first.
			return mItemIndex[item];
		}
		
		public int Count {
			get {
				return mItemArray.Count;
			}
		}
		
		public bool Contains(TItem item) {
			return mItemIndex.ContainsKey(item);
		}
		
		#region IEnumerable<TItem> Members

		public IEnumerator<TItem> GetEnumerator() {
			return mItemArray.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		#endregion
	}
}
