/*
 * Keeps disjoint blocks of items as trees in which each item points to a parent in
 * mCanonicalItems. A root points to itself and is the block's canonical item. Lookups follow
 * parents to the root and repoint every visited item straight at it; unions attach the root of
 * lower rank under the other. Every item must first be given to the constructor, otherwise
 * lookups throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
	/// <summary>
	/// A partition is a union-find data structure implementing a collection 
	/// of disjoint set of items. Each set contains a canonical item.
	/// </summary>
	public class NgPartition<TItem>
	{
		Dictionary<TItem,TItem> mCanonicalItems;
		/// <summary>
		/// Rank of each item, 0 for a new block, and raised only for roots.
		/// </summary>
		Dictionary<TItem,int> mItemRanks;

		/// <summary>
		/// Constructor, create the NgPartition with blocks containing 
		/// the given items in the initial collection.
		/// </summary>
		public NgPartition( IEnumerable<TItem> items )
		{
			mCanonicalItems = new Dictionary<TItem, TItem>();
			mItemRanks = new Dictionary<TItem,int>();
			foreach( var item in items ) {
				// An item given twice is made its own root again with rank 0.
				mCanonicalItems[item] = item;
				mItemRanks[item] = 0;
			}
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
		/// <returns>The canonical item of the block containing item.</returns>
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
			TItem result;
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
	}
}
