using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// The layout of a GmpGraph, as read and written by the Gdp rank layouts.
	/// </summary>
	public class GdpLayout : Layout<GmpNode, GmpEdge>
	{
	}
}
