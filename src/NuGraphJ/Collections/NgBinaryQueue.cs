/*
 * Turns the binary heap into a queue whose priority is computed from the item itself by the
 * supplied function, once on Enqueue and again on Update. The heap stores that computed value, so
 * an item whose inputs change keeps its old place until Update is called.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
	public sealed class NgBinaryQueue<TItem, TPriority> : INgPriorityQueue<TItem>, INgQueue<TItem> where TPriority : IComparable<TPriority>
	{
		private readonly Func<TItem, TPriority> _priorityFunc;
		private readonly NgBinaryHeap<TItem, TPriority> _heap;

		public NgBinaryQueue(Func<TItem, TPriority> priorityFunc)
		{
			_priorityFunc = priorityFunc;
			_heap = new NgBinaryHeap<TItem, TPriority>();
		}

		/// <summary>
		/// Recomputes the priority and reinserts the item; the heap throws if the item is not
		/// queued.
		/// </summary>
		public void Update(TItem item)
		{
			TPriority _priority = _priorityFunc(item);
			_heap.Update(item, _priority);
		}

		#region INgPriorityQueue<TItem> Members

		public int Count
		{
			get
			{
				return _heap.Count;
			}
		}

		public bool Contains(TItem item)
		{
			return _heap.Contains(item);
		}

		public void Enqueue(TItem item)
		{
			TPriority _priority = _priorityFunc(item);
			_heap.Add(item, _priority);
		}

		public TItem Dequeue()
		{
			TItem _result = _heap.RemoveMinimum();
			return _result;
		}

		public TItem Peek()
		{
			TItem _result = _heap.Minimum();
			return _result;
		}

		public List<TItem> ToList()
		{
			var _list = _heap.ToList();
			return _list;
		}

		public void Clear()
		{
			_heap.Clear();
		}

		#endregion
	}
}
