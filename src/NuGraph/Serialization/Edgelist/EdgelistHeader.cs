/*
 * Holds read-only properties describing an edge-list file, namely direction, vertex count, edge
 * count and weighting, which the constructor sets to directed, zero, zero and unweighted.
 */
namespace i2.Notebook.NuGraph.Serialization.Edgelist
{
/// <summary>
/// Summary description for EdgelistHeader.
/// </summary>
public class EdgelistHeader
{
	public EdgelistHeader()
	{
		IsDirected = true;
		VertexCount = 0;
		EdgeCount = 0;
		WeightedEdges = false;
	}
	
	public bool IsDirected { get; private set; }
	public int VertexCount { get; private set; }
	public int EdgeCount { get; private set; }
	public bool WeightedEdges { get; private set; }
	
	public static EdgelistHeader GetHeader(string edgelistFilePath)
	{
		EdgelistHeader h = null;
		return h;
	}
}
}
