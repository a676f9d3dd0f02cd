/*
 * Keeps items in a binary min-heap held in a list, ordered by priority and, when priorities are
 * equal, by the order they were added. A dictionary maps each item to its current slot, so
 * Contains, IndexOf, Priority and Update can find an item without a scan. BubbleUp, BubbleUpToTop
 * and TrickleDown rewrite an entry's dictionary slot every time they move that entry, which keeps
 * the list and the dictionary in step. Removing an arbitrary entry first forces it to the root and
 * then reuses RemoveMinimum. Mutating calls bump a version number that the enumerator checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
	/// <summary>
	/// Binary heap (tree).
	/// </summary>
	/// <typeparam name="TItem">The type of item in the heap.</typeparam>
	/// <typeparam name="TPriority">The type of priority in the heap.</typeparam>
	/// <remarks>
	/// <para>This class is not thread-safe.</para>
	/// </remarks>
	public class NgBinaryHeap<TItem, TPriority> : IEnumerable<TItem> where TPriority : IComparable<TPriority>
	{
		#region HeapEntry sub-class

		/// <summary>
		/// Fixed record of one queued item; the tick is a per-heap sequence number taken at Add,
		/// and the shown code reads it only to break priority ties.
		/// </summary>
		private class HeapEntry
		{
			private TItem _item;
			private TPriority _priority;
			private int _tick;

			public TItem Item
			{
				get
				{
					return _item;
				}
			}
			public TPriority Priority
			{
				get
				{
					return _priority;
				}
			}
			public int Tick
			{
				get
				{
					return _tick;
				}
			}
			public HeapEntry(TItem item, TPriority priority, int tick)
			{
				_item = item;
				_priority = priority;
				_tick = tick;
			}
		}

		#endregion

		#region Enumerator sub-class

		/// <summary>
		/// Walks the slot list in storage order, not in priority order, and throws as soon as the
		/// heap's version differs from the one captured when the enumerator was created.
		/// </summary>
		private class Enumerator : IEnumerator<TItem>
		{
			private NgBinaryHeap<TItem, TPriority> _owner;
			private List<HeapEntry> _items;
			private readonly int _count;
			private readonly int _version;
			private int _index;

			public Enumerator(NgBinaryHeap<TItem, TPriority> owner)
			{
				_owner = owner;
				_items = owner._heapArray;
				_count = owner._heapCount;
				_version = owner._version;
				_index = -1;
			}

			public TItem Current
			{
				get
				{
					if (_version != _owner._version)
					{
						throw new InvalidOperationException();
					}
					// The index is -1 before the first MoveNext and equals the count after the
					// last item, and both cases throw.
					if (_index < 0 | _index == _count)
					{
						throw new InvalidOperationException();
					}
					return _items[_index].Item;
				}
			}

			#region IDisposable implementation

			void IDisposable.Dispose()
			{
				// not necessary for the intra-assembly IEnumerator... still need it for the interface
				_owner = null;
				_items = null;
			}

			#endregion

			#region IEnumerator implementation

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public bool MoveNext()
			{
				if (_version != _owner._version)
				{
					throw new InvalidOperationException();
				}
				return ++_index < _count;
			}

			public void Reset()
			{
				if (_version != _owner._version)
				{
					throw new InvalidOperationException();
				}
				_index = -1;
			}

			#endregion
		}

		#endregion

		private const int DefaultCapacity = 1023;
		/// <summary>
		/// Maps each stored item to its slot in _heapArray; an item missing from this dictionary is
		/// not in the heap.
		/// </summary>
		private readonly Dictionary<TItem, int> _heapIndex;
		private List<HeapEntry> _heapArray;
		private int _heapCount;
		/// <summary>
		/// Grows with each Add and resets on Clear, so within one fill a later Add gets a larger
		/// tick and sorts after earlier entries of equal priority.
		/// </summary>
		private int _tickCount;
		private int _version;

		public NgBinaryHeap()
			: this(DefaultCapacity)
		{
		}

		public NgBinaryHeap(int capacity)
		{
			_version = 0;
			_tickCount = 0;
			_heapCount = 0;
			_heapIndex = new Dictionary<TItem, int>(capacity);
			// Writes such as _heapArray[index] = x need the slot to exist already, so the code
			// treats this list's Count as its slot total, which Capacity reads back.
			_heapArray = NgArray.CreateArrayList<HeapEntry>(capacity,null);
		}

		public int Capacity
		{
			get
			{
				Int32 _result = _heapArray.Count;
				return _result;
			}
		}

		public int Count
		{
			get
			{
				return _heapCount;
			}
		}

		public bool Contains(TItem item)
		{
			int _index = IndexOf(item);
			return _index >= 0;
		}

		/// <summary>
		/// Returns the index of specified item in the heap tree.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int IndexOf(TItem value)
		{
			int _index = 0;
			// On a miss, TryGetValue sets _index to 0, so it is replaced with -1 to mean not
			// found.
			if (!_heapIndex.TryGetValue(value, out _index))
			{
				_index = -1;
			}
			return _index;
		}

		public TPriority Priority(TItem item)
		{
			int _index = IndexOf(item);
			if (_index < 0)
			{
				throw new InvalidOperationException("item was not found in the heap");
			}
			TPriority _priority = _heapArray[_index].Priority;
			return _priority;
		}

		public void RemoveAt(int index)
		{
			if (_heapCount == 0)
			{
				throw new InvalidOperationException("heap is empty");
			}
			if (index < 0 || index >= _heapCount)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			// Moving the entry to the root without comparing lets RemoveMinimum delete it with the
			// usual last-entry refill; for example, removing slot 4 shifts slot 1 into slot 4 and
			// slot 0 into slot 1 before the entry is placed at slot 0.
			BubbleUpToTop(index, _heapArray[index]);
			RemoveMinimum();
		}

		public void Clear()
		{
			_heapIndex.Clear();
			var capacity = Capacity;
			// Allocates a fresh list of the same size instead of nulling each slot, so any
			// capacity the heap has grown to is kept.
			_heapArray = NgArray.CreateArrayList<HeapEntry>(capacity, null);
			_heapCount = 0;
			_tickCount = 0;
			++_version;
		}

		public List<TItem> ToList()
		{
			List<TItem> _list = new List<TItem>(_heapCount);
			for (int _index = 0; _index < _heapCount; _index++)
			{
				_list.Add(_heapArray[_index].Item);
			}
			return _list;
		}

		public void Add(TItem item, TPriority priority)
		{
			++_version;
			// Grows the list when every slot is taken, before the new last slot is written.
			ResizeArray();
			++_heapCount;
			++_tickCount;
			HeapEntry _heapEntry = new HeapEntry(item, priority, _tickCount);
			BubbleUp(_heapCount - 1, _heapEntry);
		}

		public void Update(TItem item, TPriority priority)
		{
			int _index = IndexOf(item);
			if (_index < 0)
			{
				throw new InvalidOperationException("item was not found in the heap");
			}
			// Removing and re-adding gives the item a fresh tick, so among equal priorities it now
			// sorts after entries that were added earlier.
			RemoveAt(_index);
			Add(item, priority);
		}

		public TItem Minimum()
		{
			TPriority _dummy;
			TItem _result = Minimum(out _dummy);
			return _result;
		}

		public TItem Minimum(out TPriority priority)
		{
			if (_heapCount == 0)
			{
				throw new System.InvalidOperationException();
			}
			priority = _heapArray[0].Priority;
			return _heapArray[0].Item;
		}

		public TItem RemoveMinimum()
		{
			TPriority _dummy;
			TItem _result = RemoveMinimum(out _dummy);
			return _result;
		}

		public TItem RemoveMinimum(out TPriority priority)
		{
			if (_heapCount == 0)
			{
				throw new System.InvalidOperationException();
			}
			var minimum = _heapArray[0].Item;
			priority = _heapArray[0].Priority;
			++_version;
			--_heapCount;
			if (_heapCount > 0)
			{
				// The last entry fills the vacated root; the count is decremented first, so
				// TrickleDown treats that old last slot as outside the heap.
				TrickleDown(0, _heapArray[_heapCount]);
			}
			_heapIndex.Remove(minimum);
			// Clears the freed slot so that it no longer holds a second reference to the entry
			// that moved.
			_heapArray[_heapCount] = null;
			return minimum;
		}

		/// <summary>
		/// Orders by priority and then by tick, so entries with equal priority come out in
		/// insertion order.
		/// </summary>
		private int CompareHeapEntries(HeapEntry he1, HeapEntry he2)
		{
			int _result = 0;

			// compare priority...
			_result = he1.Priority.CompareTo(he2.Priority);

			// for equal priority compare ticks...
			if (_result == 0)
			{
				_result = he1.Tick.CompareTo(he2.Tick);
			}
			return _result;
		}

		private void BubbleUp(int index, HeapEntry heapEntry)
		{
			// The parent of slot i is (i - 1) / 2; for example, slots 3 and 4 both have parent 1.
			int _parentIndex = (index - 1) / 2;

            // Holds the entry aside and shifts each greater parent down one level, so the entry is
            // written once, where it finally fits.
            for (; index > 0 && CompareHeapEntries(_heapArray[_parentIndex], heapEntry) > 0; index = _parentIndex, _parentIndex = (index - 1) / 2)
			{
				_heapArray[index] = _heapArray[_parentIndex];
				_heapIndex[_heapArray[index].Item] = index;
			}
			_heapArray[index] = heapEntry;
			_heapIndex[heapEntry.Item] = index;
		}

		/// <summary>
		/// Shifts every ancestor down one level without comparing, so the given entry lands at the
		/// root whatever its priority.
		/// </summary>
		private void BubbleUpToTop(int index, HeapEntry heapEntry)
		{
			int _parentIndex = (index - 1) / 2;

			while (index > 0)
			{
				_heapArray[index] = _heapArray[_parentIndex];
				_heapIndex[_heapArray[index].Item] = index;
				index = _parentIndex;
				_parentIndex = (index - 1) / 2;
			}
			_heapArray[0] = heapEntry;
			_heapIndex[_heapArray[index].Item] = index;
		}

		private void ResizeArray()
		{
			if (_heapCount == Capacity)
			{
				// Doubles the size and adds one, so 1023 slots grow to 2047, then copies the live
				// entries across.
				int _capacity = _heapCount * 2 + 1;
				List<HeapEntry> _list = NgArray.CreateArrayList<HeapEntry>(_capacity, null); 
				for (int i = 0; i < _heapCount; ++i)
				{
					_list[i] = _heapArray[i];
				}
				_heapArray = _list;
			}
		}

		/// <summary>
		/// Moves the hole at index down along the smaller child until it reaches a leaf, then lets
		/// heapEntry bubble up from there.
		/// </summary>
		private void TrickleDown(int index, HeapEntry heapEntry)
		{
			int _childIndex = (2 * index) + 1;
			// Despite its name this is the right child, one slot after _childIndex.
			int _parentIndex = _childIndex + 1;
			while (_childIndex < _heapCount)
			{
				// When the right child exists and sorts before the left, the hole follows the
				// right child instead.
				if (_parentIndex < _heapCount && CompareHeapEntries(_heapArray[_childIndex], _heapArray[_parentIndex]) > 0)
				{
					++_childIndex;
				}
				_heapArray[index] = _heapArray[_childIndex];
				_heapIndex[_heapArray[index].Item] = index;
				index = _childIndex;
				_childIndex = (2 * index) + 1;
				_parentIndex = _childIndex + 1;
			}
			BubbleUp(index, heapEntry);
		}

		#region IEnumerable<TItem> Members

		/// <summary>
		/// Returns an unordered enumerator.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<TItem> GetEnumerator()
		{
			// Items come out in slot order, so the sequence is not sorted by priority.
			return new Enumerator(this);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
