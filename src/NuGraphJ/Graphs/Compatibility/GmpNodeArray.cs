/*
 * Per-node value array over a graph's Vertices. The default size passed to the base is NodeIndex +
 * 2, since both constructors add one.
 */
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public sealed class GmpNodeArray<TValue> : GmpArrayBase<GmpNode, TValue>
	{
		public GmpNodeArray(GmpGraph g, TValue initialValue) : this(g, initialValue, g.NodeIndex + 1) { }
		public GmpNodeArray(GmpGraph g, TValue initialValue, int maxIndex)
            : base(g.Vertices, initialValue, maxIndex + 1) { }
	}
}
