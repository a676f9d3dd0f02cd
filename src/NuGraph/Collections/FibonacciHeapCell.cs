using System;

namespace i2.Notebook.NuGraph.Collections
{
    /// <summary>
    /// A cell of a FibonacciHeap: a value with its priority. The cell stays the same object while
    /// its priority changes, so a caller can keep it to change the key later. Removed is true for a
    /// cell that is not in a heap.
    /// </summary>
    public sealed class FibonacciHeapCell<TPriority, TValue>
    {
        public TPriority Priority { get; set; }
        public TValue Value { get; set; }
        public bool Removed { get; set; }

        /// <summary>
        /// Links of the heap's trees: the parent, one child, and the neighbours in the circular
        /// list of siblings.
        /// </summary>
        internal FibonacciHeapCell<TPriority, TValue> Parent;
        internal FibonacciHeapCell<TPriority, TValue> Child;
        internal FibonacciHeapCell<TPriority, TValue> Left;
        internal FibonacciHeapCell<TPriority, TValue> Right;
        internal int Degree;
        /// <summary>
        /// Set when the cell has lost a child since it was last made a child itself.
        /// </summary>
        internal bool Marked;
    }
}
