/*
 * Writes a graph to a file with the Sgf serializer, identifying each node and edge by its ID
 * string. The file is overwritten, and the writer is disposed even if serialization throws.
 */
using System.IO;

using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public static class MDebug
	{
		#region Sgf dumping for debugging
		public static void DumpGraphToFile(GmpGraph visitedGraph, string filePath)
		{
			VertexIdentity<GmpNode> nodeProvider = delegate(GmpNode v) { return v.ID; };
			EdgeIdentity<GmpNode, GmpEdge> edgeProvider = delegate(GmpEdge e) { return e.ID; };
			
			SgfSerializer<GmpGraph, GmpNode, GmpEdge> serializer = 
				new SgfSerializer<GmpGraph, GmpNode, GmpEdge>(visitedGraph, nodeProvider, edgeProvider);
			using (StreamWriter writer = new StreamWriter(filePath))
			{
				serializer.Serialize(writer);
			}
		}
		#endregion
	}
}
