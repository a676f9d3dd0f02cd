/*
 * Keeps a linked list of distinct values alongside a dictionary from each value to its node, so
 * lookups, removals and moves by value cost one hash lookup instead of a scan. The add overrides
 * link nodes through the base list and then record them in the dictionary. The remove overrides
 * unlink nodes and drop their entries. The base class's bulk adds and splices call these virtual
 * overrides, so both structures stay in step. Reordering members relink the same node objects, so
 * stored nodes stay correct without any dictionary update.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts.Collections;
namespace i2.Notebook.NuGraph.Collections
{
	public class SKeyedList<TValue>
		: SLinkedList<TValue>, ICursor<TValue>
	{
		#region Private Members

		/// <summary>
		/// Maps each stored value to its node. Dictionary.Add rejects a key that is already
		/// present, so a value can be held in the list only once, and TValue's equality and hash
		/// code decide what counts as the same value.
		/// </summary>
		private Dictionary<TValue, LinkedListNode<TValue>> mListNodes;

		#endregion

		// Constructor
		public SKeyedList()
			: base()
		{
			mListNodes = new Dictionary<TValue, LinkedListNode<TValue>>();
		}

		/// <summary>
		/// Fills the list through the AddLast override, so each item is also recorded in the
		/// dictionary and the items keep their sequence order.
		/// </summary>
		public SKeyedList(IEnumerable<TValue> items)
			: this()
		{
			foreach(TValue item in items)
				AddLast(item);
		}

		#region Public Methods

		/// <summary>
		/// The node must not belong to any list. Its Value becomes the key, so setting that node's
		/// Value later would leave it filed under the old key.
		/// </summary>
		public override void AddFirst(LinkedListNode<TValue> node)
		{
			base.AddFirst(node);
			mListNodes.Add(node.Value, node);
		}

		public override LinkedListNode<TValue> AddFirst(TValue value)
		{
			LinkedListNode<TValue> node = base.AddFirst(value);
			mListNodes.Add(value, node);

			return node;
		}

		public override void AddLast(LinkedListNode<TValue> node)
		{
			base.AddLast(node);
			mListNodes.Add(node.Value, node);
		}

		public override LinkedListNode<TValue> AddLast(TValue value)
		{
			LinkedListNode<TValue> node = base.AddLast(value);
			mListNodes.Add(value, node);

			return node;
		}

		public override void AddAfter(LinkedListNode<TValue> newNode, LinkedListNode<TValue> afterNode)
		{
			base.AddAfter(newNode, afterNode);
			mListNodes.Add(newNode.Value, newNode);
		}

		public override LinkedListNode<TValue> AddAfter(TValue newValue, LinkedListNode<TValue> afterNode)
		{
			LinkedListNode<TValue> newNode = base.AddAfter(newValue, afterNode);
			mListNodes.Add(newValue, newNode);

			return newNode;
		}

		/// <summary>
		/// Finds the anchor node by value and goes through the node overload so the new value is
		/// recorded; an afterValue not in the list throws KeyNotFoundException from the dictionary
		/// indexer.
		/// </summary>
		public LinkedListNode<TValue> AddAfter(TValue newValue, TValue afterValue)
		{
			LinkedListNode<TValue> afterNode = mListNodes[afterValue];
			return AddAfter(newValue, afterNode);
		}

		public override void AddBefore(LinkedListNode<TValue> newNode, LinkedListNode<TValue> beforeNode)
		{
			base.AddBefore(newNode, beforeNode);
            mListNodes.Add(newNode.Value, newNode);
        }

		public override LinkedListNode<TValue> AddBefore(TValue newValue, LinkedListNode<TValue> beforeNode)
		{
			LinkedListNode<TValue> newNode = base.AddBefore(newValue, beforeNode);
			mListNodes.Add(newValue, newNode);

			return newNode;
		}

		public LinkedListNode<TValue> AddBefore(TValue newValue, TValue beforeValue)
		{
			LinkedListNode<TValue> beforeNode = mListNodes[beforeValue];
			return AddBefore(newValue, beforeNode);
		}

		public override void Clear()
		{
			base.Clear ();
			mListNodes.Clear ();
		}

		/// <summary>
		/// Counts only values actually removed. Example: list A B C with values B X B returns 1,
		/// because X was never present and the second B is already gone.
		/// </summary>
		public int Remove(IEnumerable<TValue> values)
		{
			int nRemoved = 0;
			foreach(TValue value in values)
			{
				if(Remove(value))
					++nRemoved;
			}
			return nRemoved;
		}

		public override void Remove(LinkedListNode<TValue> node)
		{
			base.Remove(node);
			mListNodes.Remove(node.Value);
		}

		/// <summary>
		/// Replaces the base class's linear scan with a dictionary lookup, then unlinks through the
		/// node override so the dictionary entry is dropped too.
		/// </summary>
		public override bool Remove(TValue value)
		{
			LinkedListNode<TValue> node = null;
			if(mListNodes.TryGetValue(value, out node))
			{
				Remove(node);
				return true;
			}
			return false;
		}

		/// <summary>
		/// On an empty list the base call throws before the dictionary is touched.
		/// </summary>
		public override LinkedListNode<TValue> RemoveFirstNode()
		{
			LinkedListNode<TValue> node = base.RemoveFirstNode();
			mListNodes.Remove(node.Value);
			return node;
		}

		public TValue RemoveFirst()
		{
			LinkedListNode<TValue> node = RemoveFirstNode();
			return node.Value;
		}

		public override LinkedListNode<TValue> RemoveLastNode()
		{
			LinkedListNode<TValue> node = base.RemoveLastNode();
			mListNodes.Remove(node.Value);
			return node;
		}

		public TValue RemoveLast()
		{
			LinkedListNode<TValue> node = RemoveLastNode();
			return node.Value;
		}

		/// <summary>
		/// The base moves unlink and relink the same node object, so the dictionary entry for the
		/// value still points at the right node.
		/// </summary>
		public void MoveFirst(TValue value)
		{
			LinkedListNode<TValue> node = mListNodes[value];
			base.MoveFirst(node);
		}

		public void MoveLast(TValue value)
		{
			LinkedListNode<TValue> node = mListNodes[value];
			base.MoveLast(node);
		}

		public void MoveAfter(TValue moveValue, TValue afterValue)
		{
			LinkedListNode<TValue> moveNode = mListNodes[moveValue];
			LinkedListNode<TValue> afterNode = mListNodes[afterValue];
			base.MoveAfter(moveNode, afterNode);
		}

		public void MoveBefore(TValue moveValue, TValue beforeValue)
		{
			LinkedListNode<TValue> moveNode = mListNodes[moveValue];
			LinkedListNode<TValue> beforeNode = mListNodes[beforeValue];
			base.MoveBefore(moveNode, beforeNode);
		}

		public void Shift(TValue newFirstValue)
		{
			LinkedListNode<TValue> newFirstNode = mListNodes[newFirstValue];
			base.Shift(newFirstNode);
		}

        /// <summary>
        /// The base splice takes nodes through the source's RemoveLastNode override and this list's
        /// AddAfter override. Entries therefore pass from the source's dictionary into this one,
        /// and the source ends empty.
        /// </summary>
        public void ConcAfter(SKeyedList<TValue> list, TValue afterValue)
        {
            LinkedListNode<TValue> afterNode = mListNodes[afterValue];
            base.ConcAfter(list, afterNode);
        }

        public void ConcBefore(SKeyedList<TValue> list, TValue beforeValue)
        {
            LinkedListNode<TValue> beforeNode = mListNodes[beforeValue];
            base.ConcBefore(list, beforeNode);
        }

		/// <summary>
		/// Reverses the run from value1 through value2; value1 must be value2 or come before it in
		/// the list.
		/// </summary>
		public void Reverse(TValue value1, TValue value2)
		{
			LinkedListNode<TValue> node1 = mListNodes[value1];
			LinkedListNode<TValue> node2 = mListNodes[value2];

			base.Reverse(node1, node2);
		}

		#endregion

		#region ICursor<TValue> Members

		/// <summary>
		/// Returns default(TValue) for an empty list, which a caller can't tell apart from a stored
		/// default value.
		/// </summary>
		public TValue First
		{
			get 
			{
				LinkedListNode<TValue> node = FirstNode;
				return node != null ? node.Value : default(TValue);
			}
		}

		public TValue Last
		{
			get
			{
				LinkedListNode<TValue> node = LastNode;
				return node != null ? node.Value : default(TValue);
			}
		}

		/// <summary>
		/// Returns default(TValue) when item is last; an item not in the list throws
		/// KeyNotFoundException.
		/// </summary>
		public TValue Succ(TValue item)
		{
			LinkedListNode<TValue> node = mListNodes[item];
			if(node.Next != null)
				return node.Next.Value;
			return default(TValue);
		}

		public TValue Pred(TValue item)
		{
			LinkedListNode<TValue> node = mListNodes[item];
			if(node.Previous != null)
				return node.Previous.Value;
			return default(TValue);
		}

		/// <summary>
		/// Wraps from the last value to the first; with a single value, the item is its own
		/// successor.
		/// </summary>
		public TValue CyclicSucc(TValue item)
		{
			LinkedListNode<TValue> node = mListNodes[item];
			if(node.Next != null)
				return node.Next.Value;
			return FirstNode.Value;
		}

		/// <summary>
		/// Wraps from the first value to the last, mirroring CyclicSucc.
		/// </summary>
		public TValue CyclicPred(TValue item)
		{
			LinkedListNode<TValue> node = mListNodes[item];
			if(node.Previous != null)
				return node.Previous.Value;
			return LastNode.Value;
		}
	
		#endregion
	}
}
