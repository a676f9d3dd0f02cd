/*
 * Fibonacci heap: a list of heap-ordered trees whose best root is Top. Enqueue adds a one-cell
 * tree; Dequeue removes Top, moves its children to the root list and links roots of equal degree
 * until all degrees differ. A key that improves cuts its cell from its parent when the heap order
 * breaks, and a parent that loses a second child is cut too (cascading cut). A key that worsens
 * removes the cell and enqueues it again. HeapDirection.Increasing keeps the smallest priority on
 * top, Decreasing the largest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Collections
{
    public sealed class FibonacciHeap<TPriority, TValue> : IEnumerable<FibonacciHeapCell<TPriority, TValue>>
    {
        private readonly Comparison<TPriority> mComparison;
        /// <summary>
        /// 1 for Increasing, -1 for Decreasing, so Compare(a, b) &lt; 0 means a goes nearer the top.
        /// </summary>
        private readonly int mSign;
        private FibonacciHeapCell<TPriority, TValue> mTop;
        private int mCount;

        public FibonacciHeap(HeapDirection direction, Comparison<TPriority> comparison)
        {
            this.mComparison = comparison;
            this.mSign = direction == HeapDirection.Increasing ? 1 : -1;
        }

        public int Count
        {
            get { return this.mCount; }
        }

        /// <summary>
        /// The cell with the best priority, or null when the heap is empty.
        /// </summary>
        public FibonacciHeapCell<TPriority, TValue> Top
        {
            get { return this.mTop; }
        }

        public FibonacciHeapCell<TPriority, TValue> Enqueue(TPriority priority, TValue value)
        {
            FibonacciHeapCell<TPriority, TValue> cell = new FibonacciHeapCell<TPriority, TValue>();
            cell.Priority = priority;
            cell.Value = value;
            this.Insert(cell);
            return cell;
        }

        /// <summary>
        /// Removes the Top cell.
        /// </summary>
        public void Dequeue()
        {
            FibonacciHeapCell<TPriority, TValue> z = this.mTop;
            if (z == null)
                throw new InvalidOperationException("heap is empty");
            foreach (FibonacciHeapCell<TPriority, TValue> child in Ring(z.Child))
            {
                child.Parent = null;
                child.Marked = false;
                Splice(z, child);
            }
            z.Child = null;
            z.Degree = 0;
            if (z.Right == z)
                this.mTop = null;
            else
            {
                z.Left.Right = z.Right;
                z.Right.Left = z.Left;
                this.mTop = z.Right;
                this.Consolidate();
            }
            z.Left = z.Right = z;
            z.Removed = true;
            --this.mCount;
        }

        /// <summary>
        /// Gives the cell a new priority and moves it to its new place. For a cell not in the heap
        /// only the priority is set.
        /// </summary>
        public void ChangeKey(FibonacciHeapCell<TPriority, TValue> cell, TPriority priority)
        {
            if (cell.Removed)
            {
                cell.Priority = priority;
                return;
            }
            if (this.Compare(priority, cell.Priority) > 0)
            {
                this.Delete(cell);
                cell.Priority = priority;
                this.Insert(cell);
                return;
            }
            cell.Priority = priority;
            FibonacciHeapCell<TPriority, TValue> parent = cell.Parent;
            if (parent != null && this.Compare(cell.Priority, parent.Priority) < 0)
            {
                this.Cut(cell, parent);
                this.CascadingCut(parent);
            }
            if (this.Compare(cell.Priority, this.mTop.Priority) < 0)
                this.mTop = cell;
        }

        public IEnumerator<FibonacciHeapCell<TPriority, TValue>> GetEnumerator()
        {
            List<FibonacciHeapCell<TPriority, TValue>> cells = new List<FibonacciHeapCell<TPriority, TValue>>(this.mCount);
            Stack<FibonacciHeapCell<TPriority, TValue>> rings = new Stack<FibonacciHeapCell<TPriority, TValue>>();
            if (this.mTop != null)
                rings.Push(this.mTop);
            while (rings.Count > 0)
                foreach (FibonacciHeapCell<TPriority, TValue> cell in Ring(rings.Pop()))
                {
                    cells.Add(cell);
                    if (cell.Child != null)
                        rings.Push(cell.Child);
                }
            return cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private int Compare(TPriority a, TPriority b)
        {
            return this.mSign * this.mComparison(a, b);
        }

        private void Insert(FibonacciHeapCell<TPriority, TValue> cell)
        {
            cell.Parent = null;
            cell.Child = null;
            cell.Degree = 0;
            cell.Marked = false;
            cell.Removed = false;
            cell.Left = cell.Right = cell;
            if (this.mTop == null)
                this.mTop = cell;
            else
            {
                Splice(this.mTop, cell);
                if (this.Compare(cell.Priority, this.mTop.Priority) < 0)
                    this.mTop = cell;
            }
            ++this.mCount;
        }

        /// <summary>
        /// Removes a cell wherever it is, by making it the root on top and dequeuing it.
        /// </summary>
        private void Delete(FibonacciHeapCell<TPriority, TValue> cell)
        {
            FibonacciHeapCell<TPriority, TValue> parent = cell.Parent;
            if (parent != null)
            {
                this.Cut(cell, parent);
                this.CascadingCut(parent);
            }
            this.mTop = cell;
            this.Dequeue();
        }

        /// <summary>
        /// Links the roots until no two have the same degree, and finds the new top.
        /// </summary>
        private void Consolidate()
        {
            List<FibonacciHeapCell<TPriority, TValue>> byDegree = new List<FibonacciHeapCell<TPriority, TValue>>();
            foreach (FibonacciHeapCell<TPriority, TValue> root in Ring(this.mTop))
            {
                FibonacciHeapCell<TPriority, TValue> x = root;
                x.Left = x.Right = x;
                int d = x.Degree;
                while (d < byDegree.Count && byDegree[d] != null)
                {
                    FibonacciHeapCell<TPriority, TValue> y = byDegree[d];
                    if (this.Compare(y.Priority, x.Priority) < 0)
                    {
                        FibonacciHeapCell<TPriority, TValue> t = x; x = y; y = t;
                    }
                    // y becomes a child of x.
                    y.Parent = x;
                    y.Marked = false;
                    if (x.Child == null)
                        x.Child = y;
                    else
                        Splice(x.Child, y);
                    ++x.Degree;
                    byDegree[d] = null;
                    ++d;
                }
                while (byDegree.Count <= d)
                    byDegree.Add(null);
                byDegree[d] = x;
            }
            this.mTop = null;
            foreach (FibonacciHeapCell<TPriority, TValue> x in byDegree)
            {
                if (x == null)
                    continue;
                if (this.mTop == null)
                    this.mTop = x;
                else
                {
                    Splice(this.mTop, x);
                    if (this.Compare(x.Priority, this.mTop.Priority) < 0)
                        this.mTop = x;
                }
            }
        }

        /// <summary>
        /// Moves x from the children of parent to the root list.
        /// </summary>
        private void Cut(FibonacciHeapCell<TPriority, TValue> x, FibonacciHeapCell<TPriority, TValue> parent)
        {
            if (x.Right == x)
                parent.Child = null;
            else
            {
                x.Left.Right = x.Right;
                x.Right.Left = x.Left;
                if (parent.Child == x)
                    parent.Child = x.Right;
            }
            --parent.Degree;
            x.Left = x.Right = x;
            x.Parent = null;
            x.Marked = false;
            Splice(this.mTop, x);
        }

        private void CascadingCut(FibonacciHeapCell<TPriority, TValue> y)
        {
            FibonacciHeapCell<TPriority, TValue> parent = y.Parent;
            if (parent == null)
                return;
            if (!y.Marked)
                y.Marked = true;
            else
            {
                this.Cut(y, parent);
                this.CascadingCut(parent);
            }
        }

        /// <summary>
        /// Inserts the single cell x into the circular list holding position, right of it.
        /// </summary>
        private static void Splice(FibonacciHeapCell<TPriority, TValue> position, FibonacciHeapCell<TPriority, TValue> x)
        {
            x.Left = position;
            x.Right = position.Right;
            position.Right.Left = x;
            position.Right = x;
        }

        /// <summary>
        /// The cells of the circular list holding first, copied before the list can change.
        /// </summary>
        private static List<FibonacciHeapCell<TPriority, TValue>> Ring(FibonacciHeapCell<TPriority, TValue> first)
        {
            List<FibonacciHeapCell<TPriority, TValue>> cells = new List<FibonacciHeapCell<TPriority, TValue>>();
            if (first == null)
                return cells;
            FibonacciHeapCell<TPriority, TValue> cell = first;
            do
            {
                cells.Add(cell);
                cell = cell.Right;
            }
            while (cell != first);
            return cells;
        }
    }
}
