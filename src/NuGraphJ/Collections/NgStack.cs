using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
    /// <summary>
    /// A last-in first-out collection.
    /// </summary>
    public sealed class NgStack<TItem> : Stack<TItem>, INgStack<TItem>
    {
        public NgStack() { }
    }
}
