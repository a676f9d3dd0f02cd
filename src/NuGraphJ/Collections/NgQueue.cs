using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
    /// <summary>
    /// A first-in first-out collection; enumeration runs from the front.
    /// </summary>
    public sealed class NgQueue<TItem> : Queue<TItem>, INgQueue<TItem>
    {
        public NgQueue() { }

        /// <summary>
        /// A queue holding the items in enumeration order, the first at the front.
        /// </summary>
        public NgQueue(IEnumerable<TItem> items) : base(items) { }
    }
}
