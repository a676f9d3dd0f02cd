/*
 * Numbers items in the order they are read: this[k] returns the k-th item and IndexOf the number
 * of an item, each throwing for an unknown number or item.
 */
using System.Collections.Generic;


namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Simple class for mapping items to integers and vice-versa.
	/// </summary>
	public sealed class Indexer<TItem>
	{
		private Dictionary<TItem,int> mItemIndex;
		private List<TItem> mItemArray;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Indexer(IEnumerable<TItem> items)
		{
			mItemIndex = new Dictionary<TItem,int>();
			mItemArray = new List<TItem>();

			foreach( var item in items ) {
				mItemArray.Add( item );
				// Count is read before the key is stored, so the first item gets 0.
				mItemIndex[item] = mItemIndex.Count;
			}
		}
		public TItem this[int k] {
			get { 
				return mItemArray[k];
			}
		}

		public int IndexOf( TItem item ) {
			return mItemIndex[item];
		}


	} // Indexer

} // namespace i2.Notebook.NuGraph.Collections
