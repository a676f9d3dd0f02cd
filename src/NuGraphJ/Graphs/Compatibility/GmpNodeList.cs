/*
 * Keyed list of graph nodes, created empty or filled from any sequence of nodes.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
    public class GmpNodeList : NgKeyedList<GmpNode>
    {
        public GmpNodeList() : base() { }
        public GmpNodeList(IEnumerable<GmpNode> nodes) : base(nodes) { }
    }
}
