/*
 * Keeps disjoint blocks of items as trees in which each item points to a parent in
 * mCanonicalItems. A root points to itself and is the block's canonical item. Lookups follow
 * parents to the root and repoint every visited item straight at it; unions attach the root of
 * lower rank under the other. Every item must first be added with MakeBlock or the constructor,
 * otherwise lookups throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// A partition is a union-find data structure implementing a collection 
	/// of disjoint set of items. Each set contains a canonical item.
	/// 
	/// At the moment, this is an early and incomplete implementation.
	/// </summary>
	public class Partition<TItem>
	{
		Dictionary<TItem,TItem> mCanonicalItems;
		/// <summary>
		/// Rank of each item, 0 for a new block, and raised only for roots. Every known item has an
		/// entry, so this dictionary also serves as the item list.
		/// </summary>
		Dictionary<TItem,int> mItemRanks;
		
		/// <summary>
		/// The number of items contained in all blocks.
		/// </summary>
		public int Count {
			get {
				return mItemRanks.Count;
			}
		}

		/// <summary>
		/// Check whether an item is in any of the blocks.
		/// </summary>
		public bool Contains( TItem item ) {
			return mItemRanks.ContainsKey(item);
		}

		/// <summary>
		/// Make an empty block containing just the given item.
		/// </summary>
		public void MakeBlock( TItem item ) {
			// An item that is already present is made its own root again with rank 0.
			mCanonicalItems[item] = item;
			mItemRanks[item] = 0;
		}

		/// <summary>
		/// Constructor, create the Partition with blocks containing 
		/// the given items in the initial collection.
		/// </summary>
		public Partition( IEnumerable<TItem> items )
			: this()
		{
			foreach( var item in items ) {
				MakeBlock(item);
			}
		}

		/// <summary>
		/// Constructor, initialise an empty Partition.
		/// </summary>
		public Partition()
		{
			mCanonicalItems = new Dictionary<TItem, TItem>();
			mItemRanks = new Dictionary<TItem,int>();
		}


		/// <summary>
		/// Check whether the given items are in the same block.
		/// </summary>
		public bool SameBlock( TItem item1, TItem item2 ) {
			TItem canonical1 = FindCanonicalItem(item1);
			TItem canonical2 = FindCanonicalItem(item2);
			return EqualityComparer<TItem>.Default.Equals(canonical1, canonical2);
		}

		/// <summary>
		/// Merge the blocks containing item1 and item2 and return the canonical item
		/// of the merged blocks.
		/// </summary>
		public TItem UnionBlocks( TItem item1, TItem item2 ) {
			TItem canonical1 = FindCanonicalItem(item1);
			TItem canonical2 = FindCanonicalItem(item2);
			// Items already in one block leave the partition unchanged and return their shared
			// root.
			TItem result = canonical1;
			if( !EqualityComparer<TItem>.Default.Equals(canonical1,canonical2) ) {
				result = LinkCanonicalItems( canonical1, canonical2 );
			}
			return result;
		}
		 
		/// <summary>
		/// Find the block canonical item of the block containing item.
		/// </summary>
		/// <param name="item"> The item to find canonical item from.</param>
		/// <returns>The canonical item of teh block containing item.</returns>
		public TItem FindCanonical( TItem item ) {
			return FindCanonicalItem(item);
		}


		private TItem FindCanonicalItem( TItem item ) {
			TItem result = mCanonicalItems[item];
			if( !EqualityComparer<TItem>.Default.Equals(item,result) ) {
				// Recursion follows the parent chain, and on the way back each item is pointed
				// straight at the root, so a second lookup takes one step.
				result = FindCanonicalItem(result);
				mCanonicalItems[item] = result;
			}
			return result;
		}

		private TItem LinkCanonicalItems( TItem itemX, TItem itemY ) {
			TItem result;  result = default(TItem);
			int xRank = mItemRanks[itemX];
			int yRank = mItemRanks[itemY];
			// For ranks 2 and 1, itemY goes under itemX and both ranks stay. For ranks 1 and 1,
			// itemX goes under itemY, whose rank becomes 2.
			if( xRank > yRank ) {
				mCanonicalItems[itemY] = itemX;
				result = itemX;
			} else if( xRank == yRank ) {
				mItemRanks[itemY] = yRank+1;
				mCanonicalItems[itemX] = itemY;
				result = itemY;
			} else {
				mCanonicalItems[itemX] = itemY;
				result = itemY;
			}
			return result;
		}
		
		private void PathCompression() {
			foreach( var item in mItemRanks.Keys ) {
				FindCanonicalItem(item);
			}
		}
		

	} // Partition

} // namespace i2.Notebook.NuGraph.Collections
