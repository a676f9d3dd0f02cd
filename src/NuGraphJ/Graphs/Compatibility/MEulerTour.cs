/*
 * Builds an Euler tour by walking unused non-loop edges from a start node, splicing each closed
 * walk into the tour at the node where it begins. Each node keeps its own list of unused edges,
 * and an edge is struck from both endpoints' lists once walked.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public static class MEulerTour
	{
		#region Public interface 
		public static GmpEdgeList EulerTour(GmpGraph Graph)
        {
            return EulerTour(Graph, null);
        }
		public static GmpEdgeList EulerTour(GmpGraph Graph, GmpNode StartNode)
		{
		    GmpNode startNode;
		    if (StartNode == null)
		    {
		        startNode = Graph.AllNodes.First;
		    }
		    else
		    {
		        startNode = StartNode;
		    }

			GmpEdgeList Tour = new GmpEdgeList();
			GmpNodeMap<GmpEdgeList> Links = new GmpNodeMap<GmpEdgeList>();
			int nonLoopEnds = 0;
			// link nodes to preserve adjacency lists
			foreach (GmpNode node in Graph.AllNodes)
			{
				// Degree counts both lists, so a self-loop listed as both an in-edge and an
				// out-edge adds 2 and does not break parity.
				if (node.Degree % 2 != 0)
				{
					throw new GmpException("Invalid odd degree node");
				}
				// undirected adjacency list
				Links[node] = new GmpEdgeList(node.UEdges);
				// Each non-loop edge appears in two lists, so half this sum is the edge count
				// checked at the end.
				nonLoopEnds += Links[node].Count;
			}

            GmpNode currNode = startNode;
            GmpNode oppNode;
			// begin with a null edge
			GmpEdge prevEdge = null;
			// process edges in adjacency list until empty
			GmpEdgeList currList = Links[currNode];
			GmpEdge startLast = currList.First;
			while (currList.Count > 0)
			{
				while (currList.Count > 0)
				{
					GmpEdge currEdge = currList.RemoveFirst();
					oppNode = currEdge.Opposite(currNode);
					if (Tour.Count == 0)
					{
						Tour.AddFirst(currEdge);
					}
					else
					{
						Tour.AddAfter(currEdge, prevEdge);
					}
					prevEdge = currEdge;
					currNode = oppNode ;
					// update links
					currList = Links[currNode];
					currList.Remove(prevEdge);
				}
				// walk along the tour to a node with unused edges
				do
				{
					// Steps along the tour from startLast until reaching a node with unused edges
					// or returning to startNode. prevEdge then becomes the tour edge before that
					// spot, so the next walk is spliced in there.
					currNode = startLast.Opposite(currNode);
					startLast = Tour.CyclicSucc(startLast);
					currList = Links[currNode];
				} while (currNode != startNode && currList.Count <= 0);
				prevEdge = Tour.CyclicPred(startLast);
				startLast = currList.First;
			}
			// Unwalked edges mean some edges lie outside the start node's component.
			if (Tour.Count < nonLoopEnds / 2)
			{
				throw new GmpException("Graph is not connected");
			}
            return Tour;
		}
		#endregion
	}
}
