using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Layout.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Rank
{
	public sealed partial class PlanarRankLayoutAlgorithm<TGraph, TVertex, TEdge>
	{
		/// <summary>
		/// Builds a GmpGraph with one node per vertex and one edge per edge, each carrying its
		/// vertex or edge as data, with edges running from the graph's Source to its Target. The
		/// GdpLayout holds the very geometry objects of the visited layout, so positions written
		/// to it land in the visited layout. baseEdge is the Gmp edge of BaseEdge, or null when
		/// BaseEdge is not set. Returns the edges whose Gmp edge runs against their Vertex1 to
		/// Vertex2 direction.
		/// </summary>
		private List<TEdge> BuildGmpGraph(out GmpGraph gmpGraph, out GdpLayout gdpLayout, out GmpEdge baseEdge)
		{
			gmpGraph = new GmpGraph();
			gdpLayout = new GdpLayout();
			baseEdge = null;
			Dictionary<TVertex, GmpNode> nodes = new Dictionary<TVertex, GmpNode>();
			foreach (TVertex v in VisitedGraph.Vertices)
			{
				GmpNode node = gmpGraph.CreateNodeWithData(v);
				nodes[v] = node;
				gdpLayout[node] = VisitedLayout[v];
			}

			List<TEdge> backEdges = new List<TEdge>();
			foreach (TEdge e in VisitedGraph.Edges)
			{
				TVertex source = VisitedGraph.Source(e);
				GmpEdge edge = gmpGraph.CreateEdgeWithData(nodes[source], nodes[VisitedGraph.Target(e)], e);
				gdpLayout[edge] = VisitedLayout[e];
				if (mBaseEdge != null && mBaseEdge.Equals(e))
					baseEdge = edge;
				if (!EqualityComparer<TVertex>.Default.Equals(source, e.Vertex1))
					backEdges.Add(e);
			}
			return backEdges;
		}
	}
}
