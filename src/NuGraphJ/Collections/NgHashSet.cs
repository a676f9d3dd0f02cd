/*
 * A set that stores its items as the keys of a Dictionary<TItem, bool>; the bool values are unused
 * placeholders. Membership checks, removal and counting go straight to the dictionary. Enumeration
 * and ToList follow the dictionary's key order, which is neither sorted nor guaranteed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {

	public class NgHashSet<TItem> : System.Collections.Generic.IEnumerable<TItem> {
		private Dictionary<TItem, bool> mSet;
		
		public NgHashSet() {
			mSet = new Dictionary<TItem, bool>();
		}
		
		public NgHashSet(IEnumerable<TItem> items) : this() {
			AddItems(items);
		}
		
		public int Count {
			get {
				return mSet.Count;
			}
		}
		
		// returns true if item was actually added.
		public bool Add(TItem item) {
			// The indexer overwrites an existing key without throwing, so comparing Count before
			// and after shows whether the item was new.
			int count = mSet.Count;
			mSet[item] = true;
			bool changed = (mSet.Count > count);
			return changed;
		}
		
		// returns the number of items actually added
		public int AddItems(IEnumerable<TItem> items) {
			int actuallyAdded = 0;
			foreach (TItem item in items) {
				if (Add(item)) {
					++ actuallyAdded;
				}
			}
			return actuallyAdded;
		}
		
		public void Clear() {
			mSet.Clear();
		}
		
		public bool Contains(TItem item) {
			bool success = mSet.ContainsKey(item);
			return success;
		}

		public bool Remove(TItem item) {
			return mSet.Remove(item);
		}
		
		public List<TItem> ToList() {
			// Sized to the current count so that the copy needs no regrowth.
			List<TItem> items = new List<TItem>(mSet.Count);
			NgList.AddRange<TItem>(items, mSet.Keys);
			return items;
		}
		
		#region IEnumerable<TItem> Members

		public IEnumerator<TItem> GetEnumerator() {
			return mSet.Keys.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		#endregion
	}
}
