/*
 * Keeps a set of items as the keys of a Dictionary whose stored value is always true, so
 * membership, adding and removing are single dictionary operations.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Unsorted set of items based on System.Collections.Generic.Dictionary (which provides
	/// O(1) set operations).
	/// </summary>
	public class SimpleSet<TItem>
	{
		/// <summary>
		/// Only the keys matter; the bool values are never read.
		/// </summary>
		private Dictionary<TItem,bool> mSet;

		public SimpleSet() {
			mSet = new Dictionary<TItem,bool>();
		}

		public SimpleSet( IEnumerable<TItem> items ) : this() {
			AddItems(items);
		}
		
		/// <summary>
		/// Returns the number of items in the set.
		/// </summary>
		public int Count {
			get {
				return mSet.Count;
			}
		}
		
		/// <summary>
		/// Add an item to the set. Returns true if the item was added, false if
		/// the item was already present.
		/// </summary>
		public bool Add( TItem item ) {
			int count = mSet.Count;
			// The indexer adds a new key or overwrites an existing one, so the count grows only
			// for a new item: 3 before and 4 after means the item was added.
			mSet[item] = true;
			bool result = mSet.Count > count;
			return result;
		}
		
		/// <summary>
		/// Add each of the items in the IEnumerable to the set. Returns the number of 
		/// items that were added to the set.
		/// </summary>
		public int AddItems( IEnumerable<TItem> items ) {
			int result = 0;
			foreach( var item in items ) {
				// Duplicates within items are counted once, since the second Add returns false.
				if( Add(item) ) {
					result += 1;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Remove all items in the set.
		/// </summary>
		public void Clear() {
			mSet.Clear();
		}
		
		/// <summary>
		/// Returns true if the item is in the set, false if not.
		/// </summary>
		public bool Contains( TItem item ) {
			return mSet.ContainsKey(item);
		}
		
		/// <summary>
		/// Removes the item from the set. Returns true if the item was removed, false
		/// if the item was not found.
		/// </summary>
		public bool Remove( TItem item ) {
			return mSet.Remove(item);
		}
		
	} // SimpleSet
} // namespace i2.Notebook.NuGraph.Collections
