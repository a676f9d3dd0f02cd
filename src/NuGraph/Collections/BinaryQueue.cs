/*
 * Min-priority queue on a binary heap. The priority of an item is read from the function when it
 * is enqueued or updated, and kept with it. Items of equal priority leave in the order they came
 * in. An item is held at most once: enqueuing an item already queued updates its priority.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Collections
{
    public sealed class BinaryQueue<TItem, TPriority> : IPriorityQueue<TItem>
        where TPriority : IComparable<TPriority>
    {
        private struct Entry
        {
            public TItem Item;
            public TPriority Priority;
            /// <summary>
            /// Insertion number, which breaks ties first in, first out.
            /// </summary>
            public long Tick;
        }

        private readonly Func<TItem, TPriority> mPriorities;
        private readonly List<Entry> mHeap = new List<Entry>();
        private readonly Dictionary<TItem, int> mIndices = new Dictionary<TItem, int>();
        private long mTick;

        public BinaryQueue(Func<TItem, TPriority> priorities)
        {
            if (priorities == null)
                throw new ArgumentNullException("priorities");
            this.mPriorities = priorities;
        }

        public int Count
        {
            get { return this.mHeap.Count; }
        }

        public bool Contains(TItem value)
        {
            return this.mIndices.ContainsKey(value);
        }

        public void Enqueue(TItem value)
        {
            if (this.mIndices.ContainsKey(value))
            {
                this.Update(value);
                return;
            }
            Entry entry = new Entry();
            entry.Item = value;
            entry.Priority = this.mPriorities(value);
            entry.Tick = this.mTick++;
            this.mHeap.Add(entry);
            this.mIndices[value] = this.mHeap.Count - 1;
            this.SiftUp(this.mHeap.Count - 1);
        }

        /// <summary>
        /// Throws InvalidOperationException when the queue is empty, as Peek does.
        /// </summary>
        public TItem Dequeue()
        {
            TItem result = this.Peek();
            int last = this.mHeap.Count - 1;
            this.Swap(0, last);
            this.mHeap.RemoveAt(last);
            this.mIndices.Remove(result);
            if (this.mHeap.Count > 0)
                this.SiftDown(0);
            return result;
        }

        public TItem Peek()
        {
            if (this.mHeap.Count == 0)
                throw new InvalidOperationException("queue is empty");
            return this.mHeap[0].Item;
        }

        /// <summary>
        /// Reads the item's priority again and moves it to its new place.
        /// </summary>
        public void Update(TItem value)
        {
            int i = this.mIndices[value];
            Entry entry = this.mHeap[i];
            entry.Priority = this.mPriorities(value);
            this.mHeap[i] = entry;
            this.SiftDown(this.SiftUp(i));
        }

        /// <summary>
        /// The items in heap order, which is not the order they will leave in.
        /// </summary>
        public TItem[] ToArray()
        {
            TItem[] items = new TItem[this.mHeap.Count];
            for (int i = 0; i < items.Length; ++i)
                items[i] = this.mHeap[i].Item;
            return items;
        }

        private bool Less(int i, int j)
        {
            int c = this.mHeap[i].Priority.CompareTo(this.mHeap[j].Priority);
            return c < 0 || (c == 0 && this.mHeap[i].Tick < this.mHeap[j].Tick);
        }

        private int SiftUp(int i)
        {
            while (i > 0 && this.Less(i, (i - 1) / 2))
            {
                this.Swap(i, (i - 1) / 2);
                i = (i - 1) / 2;
            }
            return i;
        }

        private void SiftDown(int i)
        {
            while (true)
            {
                int best = i;
                int left = 2 * i + 1, right = left + 1;
                if (left < this.mHeap.Count && this.Less(left, best))
                    best = left;
                if (right < this.mHeap.Count && this.Less(right, best))
                    best = right;
                if (best == i)
                    return;
                this.Swap(i, best);
                i = best;
            }
        }

        private void Swap(int i, int j)
        {
            Entry t = this.mHeap[i];
            this.mHeap[i] = this.mHeap[j];
            this.mHeap[j] = t;
            this.mIndices[this.mHeap[i].Item] = i;
            this.mIndices[this.mHeap[j].Item] = j;
        }
    }
}
