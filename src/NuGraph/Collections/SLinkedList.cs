/*
 * Wraps a LinkedList<TValue> and adds node-level operations: cyclic neighbours, moves, rotation,
 * splicing in another list, reversing a run, and comparison and bucket sorting. The add and remove
 * members are virtual, and the bulk adds and splices are built only from them, so a subclass that
 * overrides them sees every node entering or leaving by those paths. Moves, rotation, reversal and
 * both sorts work on the inner list directly and reinsert the same node objects. Node references
 * that callers hold therefore stay valid across those operations.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Collections
{
	public class SLinkedList<TValue>
		: ICollection<TValue>
	{
		#region Private members

		private LinkedList<TValue> mList;

		#endregion

		// Constructors
		public SLinkedList()
		{
			mList = new LinkedList<TValue>();
		}

		public SLinkedList(IEnumerable<TValue> collection)
		{
			mList = new LinkedList<TValue>(collection);
		}

		#region Public Properties

		// Properties
		public int Count
		{
			get { return mList.Count; }
		}

		public bool IsEmpty
		{
			get { return mList.Count == 0; }
		}

		public LinkedListNode<TValue> FirstNode
		{
			get { return mList.First; }
		}

		public LinkedListNode<TValue> LastNode
		{
			get { return mList.Last; }
		}

		#endregion

		#region Public Methods

		// List oriented methods
		public LinkedListNode<TValue> SuccNode(LinkedListNode<TValue> item)
		{
			return item.Next;
		}

		public LinkedListNode<TValue> PredNode(LinkedListNode<TValue> item)
		{
			return item.Previous;
		}

		/// <summary>
		/// Wraps around, so the last node's successor is the first node; item must belong to this
		/// list.
		/// </summary>
		public LinkedListNode<TValue> CyclicSuccNode(LinkedListNode<TValue> item)
		{
			LinkedListNode<TValue> node = item.Next;

			if(node == null)
				node = mList.First;

			return node;
		}

		public LinkedListNode<TValue> CyclicPredNode(LinkedListNode<TValue> item)
		{
			LinkedListNode<TValue> node = item.Previous;

			if(node == null)
				node = mList.Last;

			return node;
		}

		public virtual void AddFirst(LinkedListNode<TValue> node)
		{
			mList.AddFirst(node);
		}

		public virtual LinkedListNode<TValue> AddFirst(TValue value)
		{
			return mList.AddFirst(value);
		}

		/// <summary>
		/// Keeps the sequence's order at the front by adding the first value with AddFirst and
		/// chaining each later one after the one before. Example: list C D with values A B gives A
		/// B C D, not B A C D.
		/// </summary>
		public void AddFirst(IEnumerable<TValue> values)
		{
			int count = 0;
			LinkedListNode<TValue> previous = null;
			foreach(TValue value in values)
			{
				if(count == 0)
					previous = AddFirst(value);
				else
					previous = AddAfter(value, previous);
				count++;
			}
		}

		public virtual void AddLast(LinkedListNode<TValue> node)
		{
			mList.AddLast(node);
		}

		public virtual LinkedListNode<TValue> AddLast(TValue value)
		{
			return mList.AddLast(value);
		}

		public void AddLast(IEnumerable<TValue> values)
		{
			foreach(TValue value in values)
				AddLast(value);
		}

		public virtual void AddAfter(LinkedListNode<TValue> newNode, LinkedListNode<TValue> afterNode)
		{
			mList.AddAfter(afterNode, newNode);
		}

		public virtual LinkedListNode<TValue> AddAfter(TValue newValue, LinkedListNode<TValue> afterNode)
		{
			return mList.AddAfter(afterNode, newValue);
		}

		/// <summary>
		/// afterNode advances to each newly added node, so the values keep their order: after X,
		/// values A B give X A B.
		/// </summary>
		public void AddAfter(IEnumerable<TValue> values, LinkedListNode<TValue> afterNode)
		{
			foreach(TValue value in values)
				afterNode = AddAfter(value, afterNode);
		}

		public virtual void AddBefore(LinkedListNode<TValue> newNode, LinkedListNode<TValue> beforeNode)
		{
			mList.AddBefore(beforeNode, newNode);
		}

		public virtual LinkedListNode<TValue> AddBefore(TValue newValue, LinkedListNode<TValue> beforeNode)
		{
			return mList.AddBefore(beforeNode, newValue);
		}

		/// <summary>
		/// Every value goes directly before the same beforeNode, which also keeps their order:
		/// before X, values A B give A B X.
		/// </summary>
		public void AddBefore(IEnumerable<TValue> values, LinkedListNode<TValue> beforeNode)
		{
			foreach(TValue value in values)
				AddBefore(value, beforeNode);
		}

		public virtual void Clear()
		{
			mList.Clear();
		}

		public virtual void Remove(LinkedListNode<TValue> node)
		{
			mList.Remove(node);
		}

		public virtual bool Remove(TValue value)
		{
			return mList.Remove(value);
		}

		/// <summary>
		/// Reads First before removing because LinkedList.RemoveFirst returns nothing; on an empty
		/// list RemoveFirst throws InvalidOperationException.
		/// </summary>
		public virtual LinkedListNode<TValue> RemoveFirstNode()
		{
			LinkedListNode<TValue> node = mList.First;
			mList.RemoveFirst();
			return node;
		}

		public virtual LinkedListNode<TValue> RemoveLastNode()
		{
			LinkedListNode<TValue> node = mList.Last;
			mList.RemoveLast();
			return node;
		}

		/// <summary>
		/// Unlinks and relinks the same node, so no node is created and no virtual add or remove
		/// runs.
		/// </summary>
		public void MoveFirst(LinkedListNode<TValue> node)
		{
			mList.Remove(node);
			mList.AddFirst(node);
		}

		public void MoveLast(LinkedListNode<TValue> node)
		{
			mList.Remove(node);
			mList.AddLast(node);
		}

		public void MoveAfter(LinkedListNode<TValue> moveNode, LinkedListNode<TValue> afterNode)
		{
			mList.Remove(moveNode);
			mList.AddAfter(afterNode, moveNode);
		}

		public void MoveBefore(LinkedListNode<TValue> moveNode, LinkedListNode<TValue> beforeNode)
		{
			mList.Remove(moveNode);
			mList.AddBefore(beforeNode, moveNode);
		}

		/// <summary>
		/// Rotates left until newFirst leads, keeping the cyclic order: A B C D shifted to C gives
		/// C D A B. newFirst must be a node of this list.
		/// </summary>
		public void Shift(LinkedListNode<TValue> newFirst)
		{
			LinkedListNode<TValue> first = mList.First;
			while(first != newFirst)
			{
				//Remove first and add last to shift all nodes to the left.
				mList.Remove(first);
				mList.AddLast(first);
				first = mList.First;
			}
		}

		/// <summary>
		/// Taking nodes from the source's end and adding each at the front keeps the source's
		/// order: this A B with source X Y gives X Y A B. The source ends empty.
		/// </summary>
		public void ConcFirst(SLinkedList<TValue> list)
		{
			while(list.Count > 0)
			{
				LinkedListNode<TValue> node = list.RemoveLastNode();
				AddFirst(node);
			}
		}

		public void ConcLast(SLinkedList<TValue> list)
		{
			while(list.Count > 0)
			{
				LinkedListNode<TValue> node = list.RemoveFirstNode();
				AddLast(node);
			}
		}

		/// <summary>
		/// afterNode stays fixed, so nodes are taken from the source's end to keep their order:
		/// this A B with source X Y after A gives A Y B, then A X Y B.
		/// </summary>
		public void ConcAfter(SLinkedList<TValue> list, LinkedListNode<TValue> afterNode)
		{
			while(list.Count > 0)
			{
				LinkedListNode<TValue> node = list.RemoveLastNode();
				AddAfter(node, afterNode);
			}
		}

		/// <summary>
		/// beforeNode stays fixed and nodes come from the source's front, so order is kept: this A
		/// B with source X Y before B gives A X B, then A X Y B.
		/// </summary>
		public void ConcBefore(SLinkedList<TValue> list, LinkedListNode<TValue> beforeNode)
		{
			while(list.Count > 0)
			{
				LinkedListNode<TValue> node = list.RemoveFirstNode();
				AddBefore(node, beforeNode);
			}
		}

		public void Reverse()
		{
			Reverse(mList.First, mList.Last);
		}

		/// <summary>
		/// Moves each node before node2 to just after node2. next is read before each move because
		/// MoveAfter changes it.Next. Example: A B C D with node1 A and node2 C gives B C A D, then
		/// C B A D, and stops at C. node1 must be node2 or come before it.
		/// </summary>
		public void Reverse(LinkedListNode<TValue> node1, LinkedListNode<TValue> node2)
		{
			// Guards the empty list, where First and Last are both null.
			if(mList.Count > 1)
			{
				for(LinkedListNode<TValue> it = node1, next; it != node2; it = next)
				{
					next = it.Next;
					MoveAfter(it, node2);
				}
			}
		}

		/// <summary>
		/// Walks lazily from the last node back through Previous, reading each value only when the
		/// caller reaches it.
		/// </summary>
		public IEnumerable<TValue> Reversed
		{
			get
			{
				LinkedListNode<TValue> it = mList.Last;
				while(it != null)
				{
					yield return it.Value;
					it = it.Previous;
				}
				yield break;
			}
		}

		public void Sort(IComparer<TValue> comparer)
		{
			Sort(comparer.Compare);
		}

		/// <summary>
		/// Drains every node into an array, sorts the nodes by value with Array.Sort, and relinks
		/// the same nodes in sorted order. Array.Sort isn't stable, so equal values may change
		/// their relative order.
		/// </summary>
		public void Sort(Comparison<TValue> comparison)
		{
			int count = Count;
			if(count < 2)
				return;

			LinkedListNode<TValue>[] nodeArray = new LinkedListNode<TValue>[count];
			int iArray = 0;
			while(mList.Count > 0)
			{
				nodeArray[iArray++] = mList.First;
				mList.RemoveFirst();
			}

			NodeComparer nodeComparer = new NodeComparer(comparison);
			Array.Sort<LinkedListNode<TValue>>(nodeArray, nodeComparer);

			foreach(LinkedListNode<TValue> node in nodeArray)
				mList.AddLast(node);
		}

		/// <summary>
		/// Scans all values for the smallest and largest bucket so that the bucket array spans
		/// exactly that range.
		/// </summary>
		public void BucketSort(IBucketFunction<TValue> bucketFunction)
		{
			if(Count < 2)
				return;

			//Find min and max buckets.
			LinkedListNode<TValue> node = mList.First;
			int minBucket = bucketFunction.GetBucket(node.Value);
			int maxBucket = minBucket;
			while(node != null)
			{
				int bucket = bucketFunction.GetBucket(node.Value);
				minBucket = Math.Min(bucket, minBucket);
				maxBucket = Math.Max(bucket, maxBucket);
				node = node.Next;
			}

			BucketSort(bucketFunction, minBucket, maxBucket);
		}

		/// <summary>
		/// Sorts by distribution and keeps equal buckets in list order, since nodes are appended to
		/// their bucket in list order and buckets are collected from the lowest up. Every bucket
		/// must lie within minBucket..maxBucket. Example: buckets 3 to 7 give 5 lists, and a value
		/// in bucket 5 goes to index 2.
		/// </summary>
		public void BucketSort(IBucketFunction<TValue> bucketFunction, int minBucket, int maxBucket)
		{
			if(Count < 2)
				return;

			int nBuckets = maxBucket - minBucket + 1;
			LinkedList<TValue>[] buckets = new LinkedList<TValue>[nBuckets];

			//Drop nodes into buckets.
			while(mList.Count > 0)
			{
				LinkedListNode<TValue> node = mList.First;
				mList.RemoveFirst();
				int bucket = bucketFunction.GetBucket(node.Value) - minBucket;
				LinkedList<TValue> bucketList = buckets[bucket];
				// Bucket lists are created only when first used, so an empty bucket costs only a
				// null slot.
				if(bucketList == null)
				{
					bucketList = new LinkedList<TValue>();
					buckets[bucket] = bucketList;
				}
				bucketList.AddLast(node);
			}

			//Collect buckets.
			for(int i = 0; i < nBuckets; i++)
			{
				LinkedList<TValue> bucketList = buckets[i];
				if(bucketList != null)
				{
					while(bucketList.Count > 0)
					{
						LinkedListNode<TValue> node = bucketList.First;
						bucketList.RemoveFirst();
						mList.AddLast(node);
					}
				}
			}
		}

		#endregion

		#region ICollection<TValue> Members

		public void Add(TValue item)
		{
			AddLast(item);
		}

		/// <summary>
		/// Does a linear scan using the default equality for TValue; the keyed subclass doesn't
		/// replace this with a dictionary lookup.
		/// </summary>
		public bool Contains(TValue item)
		{
			return mList.Contains(item);
		}

		public void CopyTo(TValue[] array, int arrayIndex)
		{
			mList.CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion

		#region IEnumerable<TValue> Members

		/// <summary>
		/// Hands out the inner list's enumerator, so changing the list during enumeration throws
		/// InvalidOperationException on the next MoveNext.
		/// </summary>
		public IEnumerator<TValue> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region NodeComparer

		/// <summary>
		/// Adapts a comparison on values to the nodes that Sort places in its array.
		/// </summary>
		private class NodeComparer : IComparer<LinkedListNode<TValue>>
		{
			private Comparison<TValue> mComparison;

			public NodeComparer(Comparison<TValue> comparison)
			{
				mComparison = comparison;
			}

			#region IComparer<LinkedListNode<TValue>> Members

			public int Compare(LinkedListNode<TValue> x, LinkedListNode<TValue> y)
			{
				return mComparison(x.Value, y.Value);
			}

			#endregion
		}

		#endregion

	}
}
