/*
 * Property map keyed by graph node. The graph constructors seed every node in Vertices with a
 * start value, default(TValue) when none is given, and size the map to NodeIndex + 1 unless a
 * capacity is passed.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public class GmpNodeMap<TValue> : NgPropertyMap<GmpNode, TValue>
	{
		public GmpNodeMap() : base() { }
		public GmpNodeMap(int capacity) : base(capacity) { }
		public GmpNodeMap(IEnumerable<GmpNode> keys, TValue defaultValue) : base(keys, defaultValue) { }
		public GmpNodeMap(IEnumerable<GmpNode> keys, TValue defaultValue, int capacity) : 
				base(keys, defaultValue, capacity)	{ }
		public GmpNodeMap(GmpGraph g) : this(g, default(TValue)) { }
		public GmpNodeMap(GmpGraph g, TValue initialValue) : this(g, initialValue, g.NodeIndex + 1) { }
		public GmpNodeMap(GmpGraph g, TValue initialValue, int capacity) : 
				base(g.Vertices, initialValue, capacity) { }
	}
}
