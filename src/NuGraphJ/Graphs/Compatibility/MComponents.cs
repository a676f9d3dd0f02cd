/*
 * Computes connected and biconnected components of a graph's undirected structure, and adds edges
 * to make a graph connected or biconnected. Every search walks UEdges, so edge direction is
 * ignored and self-loops take no part. Connected components use an explicit stack and number nodes
 * from 1, with 0 meaning unvisited. Biconnected components use a recursive depth-first search with
 * discovery numbers and low points, labelling edges by block. MakeBiConnected first runs
 * MakeConnected, then a second search adds edges at each separating node.
 */
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
    public static class MComponents
    {
		#region Interface
		public static bool IsConnected(GmpGraph Graph)
		{
			// ConnectedComponents fills this map. An empty graph gives 0 components and so is
			// reported as not connected.
			GmpNodeMap<int> component = new GmpNodeMap<int>();
			int count = ConnectedComponents(Graph, component);
			
			return (count == 1);
		}
		
        public static int ConnectedComponents(GmpGraph Graph, GmpNodeMap<int> CompNum)
        {
            // first compute the connected components
			CompNum.Initialise(Graph.AllNodes, 0);
            // Component numbers start at 1, so the 0 written by Initialise marks a node as not yet
            // reached.
            int compCount = 0;
            NgStack<GmpNode> unvisitedNodes = new NgStack<GmpNode>();
			foreach (GmpNode node in Graph.AllNodes)
			{
				// Each unlabelled node starts a new component, and an isolated node becomes a
				// component of its own.
				if (CompNum[node] == 0)
                {
                    compCount++;
                    // add node to the component
                    CompNum[node] = compCount;
                    // push node on stack of unvisited Nodes
                    unvisitedNodes.Push(node);
                    while (unvisitedNodes.Count > 0)
                    {
                        GmpNode accessingNode = unvisitedNodes.Pop();
                        // process all undirected neighbors
                        foreach (GmpEdge e in accessingNode.UEdges)
                        {
                            GmpNode accessedNode = e.Opposite(accessingNode);
                            // if unvisited, add opposite to the component
                            if (CompNum[accessedNode] == 0)
                            {
                                // Labelling at push time keeps a node from being pushed twice.
                                CompNum[accessedNode] = compCount;
                                unvisitedNodes.Push(accessedNode);
                            }
                        }
                    }
                }
			}
			
            return compCount;
        }
		
		public static void MakeConnected(GmpGraph Graph, GmpEdgeList NewEdges)
		{
			NewEdges.Clear();
			// for an directed graph, add undirected edges until connected
			NgStack<GmpNode> unvisitedNodes = new NgStack<GmpNode>();
			GmpNodeMap<bool> reached = new GmpNodeMap<bool>(Graph.AllNodes, false);
			// Every other component is joined by one new edge from this first node. For an empty
			// graph root is null and the loop does nothing.
			GmpNode root = Graph.AllNodes.First;
			foreach (GmpNode node in Graph.AllNodes)
			{
				if (!reached[node])
				{
					if (node != root)
					{
						// Example: components {a,b}, {c} and {d,e} with root a, and d listed
						// before e, give the new edges a->c and a->d.
						GmpEdge newE = Graph.CreateEdge(root,node);
						NewEdges.AddLast(newE);
					}
					reached[node] = true;
					unvisitedNodes.Push(node);
					while (unvisitedNodes.Count > 0)
					{
						GmpNode accessingNode = unvisitedNodes.Pop();
						foreach (GmpEdge e in accessingNode.UEdges)
						{
							GmpNode accessedNode = e.Opposite(accessingNode);
							if (!reached[accessedNode])
							{
								reached[accessedNode] = true;
								unvisitedNodes.Push(accessedNode);
							}
						}
					}
				}
			}
			return;
		}
		
		public static bool IsBiConnected(GmpGraph Graph)
		{
			GmpEdgeMap<int> component = new GmpEdgeMap<int>();
			int count = BiConnectedComponents(Graph, component);
			
			return (count == 1);
		}
        
        public static int BiConnectedComponents(GmpGraph Graph, GmpEdgeMap<int> CompNum)
        {
            return BiConnectedComponents(Graph, CompNum, null);
        }
		
		public static int BiConnectedComponents(GmpGraph Graph, GmpEdgeMap<int> CompNum, GmpNodeList Artics)
		{
			int compCount = 0;
            // first compute the biconnected components
			int dfsNum = 0;
            // Only edges that end up in a block get an entry; self-loops, which are absent from
            // UEdges, get none.
            CompNum.Clear();
			// initalise all DFS numbers to 0, not scanned and not visited
			GmpNodeMap<int> DfsNum = new GmpNodeMap<int>(Graph.AllNodes, 0);
			GmpNodeMap<int> LowPoint = new GmpNodeMap<int>(Graph.AllNodes, 0);
			GmpEdgeMap<bool> Scanned = new GmpEdgeMap<bool>(Graph.AllEdges, false);
			NgStack<GmpEdge> edgeStack = new NgStack<GmpEdge>();
			foreach (GmpNode node in Graph.AllNodes)
			{
				// Starts one search for each connected component.
				if (DfsNum[node] == 0)
					BiConnCompsDfs(node, CompNum, ref dfsNum, ref compCount, DfsNum, LowPoint, Scanned, edgeStack);
			}
            
            // find articulation points
			bool compArtics = (Artics != null);
			if (compArtics)
			{
				Artics.Clear();
			}
			foreach (GmpNode node in Graph.AllNodes)
			{
                // A node with no non-loop edges lies in no block, so it is counted here as one
                // extra component and gets no edge label.
                if (node.UEdges.Count == 0)
                {
                    compCount++;
                }
                else if (compArtics)
				{
					// A node is an articulation point when its edges carry more than one block
					// number.
					int blockNum = CompNum[node.UEdges.First];
					foreach (GmpEdge adjEdge in node.UEdges)			
					{
						if (CompNum[adjEdge] != blockNum)
						{
							Artics.AddLast(node);
							break;
						}
					}
				}
			}
			return compCount;
		}

		private static void BiConnCompsDfs(GmpNode objV, GmpEdgeMap<int> objCompNum, ref int lngDfsCount, ref int lngCompCount, GmpNodeMap<int> objDfsNum, GmpNodeMap<int> objLowPoint, GmpEdgeMap<bool> objScanned, NgStack<GmpEdge> objEdgeStack)
		{
			// Discovery numbers begin at 1, leaving 0 for unvisited nodes, and the low point
			// starts at the node's own number.
			lngDfsCount = lngDfsCount + 1;
			objDfsNum[objV] = lngDfsCount;
			objLowPoint[objV] = lngDfsCount;
			foreach (GmpEdge objE in objV.UEdges)
			{
				GmpNode objW = objE.Opposite(objV);
				if (objDfsNum[objW] == 0)
				{
					// Tree edges are pushed and marked scanned, so the child later skips this same
					// edge instead of treating it as a back edge to its parent.
					objEdgeStack.Push(objE);
					objScanned[objE] = true;
					// objE is a DFS tree edge
					BiConnCompsDfs(objW, objCompNum, ref lngDfsCount, ref lngCompCount, objDfsNum, objLowPoint, objScanned, objEdgeStack);
					// No edge from W's subtree climbs above V, so the edges stacked since objE
					// form one block. Example for path a-b-c: discovery numbers are 1, 2, 3. At b,
					// low[c]=3 >= 2 closes block {b-c}; at a, low[b]=2 >= 1 closes {a-b}. That
					// gives 2 blocks, with b as an articulation point.
					if (objLowPoint[objW] >= objDfsNum[objV])
					{
						lngCompCount = lngCompCount + 1;
						GmpEdge objA = null;
						do
						{
							objA = objEdgeStack.Pop();
							objCompNum[objA] = lngCompCount;
						} while (objA != objE);
					}
					else
					{
						objLowPoint[objV] = (objLowPoint[objV] < objLowPoint[objW] ? objLowPoint[objV] : objLowPoint[objW]);
					}
				}
				else
				{
					// Only the descendant end pushes a back edge, because from the ancestor's side
					// W has the higher number. A parallel edge to the parent is unscanned and so
					// counts as a back edge.
					if (objDfsNum[objW] < objDfsNum[objV] & ! objScanned[objE]) //objE is a back-edge
					{
						objEdgeStack.Push(objE);
						objLowPoint[objV] = (objLowPoint[objV] < objDfsNum[objW] ? objLowPoint[objV] : objDfsNum[objW]);
					}
				}
			}
		}

		public static void MakeBiConnected(GmpGraph Graph, GmpEdgeList NewEdges)
		{
			NewEdges.Clear();
			// A graph with 0 or 1 nodes is left unchanged, with NewEdges empty.
			if (Graph.NodeCount > 1)
			{
				// for an directed graph, add undirected edges until connected
				MakeConnected(Graph, NewEdges);
				GmpNodeMap<bool> reached = new GmpNodeMap<bool>(Graph.AllNodes, false);
				GmpNodeMap<int> dfsNum = new GmpNodeMap<int>(Graph.AllNodes, 0);
				GmpNodeMap<GmpNode> parent = new GmpNodeMap<GmpNode>(Graph.AllNodes, null);
				GmpNodeMap<int> low = new GmpNodeMap<int>(Graph.AllNodes, 0);
				int outVal = 0;
				// A single search from the first node reaches every node, because MakeConnected
				// has just joined all components.
				MakeBiConnectedDfs(Graph, Graph.AllNodes.First, ref outVal, reached, dfsNum, low, parent,NewEdges);
			}
			return;
		}
		private static void MakeBiConnectedDfs(GmpGraph objGraph, GmpNode objV, ref int lngDfsCount, GmpNodeMap<bool> objReached, GmpNodeMap<int> objDfsNum, GmpNodeMap<int> objLowPoint, GmpNodeMap<GmpNode> objParent, GmpEdgeList objNewEdges)
		{
			lngDfsCount = lngDfsCount + 1;
			objDfsNum[objV] = lngDfsCount;
			objLowPoint[objV] = lngDfsCount;
			objReached[objV] = true;
			
		    // The node at the far end of the first edge is the anchor that separated children get
		    // linked to.
		    GmpEdge firstEdge = objV.UEdges.First;
		    if (firstEdge == null) 
			{ 
	            return;
			}
            GmpNode firstOpp = firstEdge.Opposite(objV);
		    
		  	foreach (GmpEdge objE in objV.UEdges)	
		  	{
				GmpNode objW = objE.Opposite(objV);
				if (! objReached[objW])
				{
					objParent[objW] = objV;
					MakeBiConnectedDfs(objGraph, objW, ref lngDfsCount, objReached, objDfsNum, objLowPoint, objParent, objNewEdges);
					// The edge from W back to V is not excluded in the else branch, so low[W]
					// never exceeds dfs[V]. Equality therefore means V separates W's subtree from
					// the rest.
					if (objLowPoint[objW] == objDfsNum[objV])
					{
						// When W is the anchor itself, it is linked to V's parent instead; at the
						// root, which has no parent, nothing is added.
						if (objW == firstOpp && objParent[objV] != null)
						{
							GmpEdge e = objGraph.CreateEdge(objW, objParent[objV]);
							objNewEdges.AddLast(e);
						}
						if (objW != firstOpp)
						{
							GmpEdge e = objGraph.CreateEdge(firstOpp, objW);
							objNewEdges.AddLast(e);
						}
					}
					objLowPoint[objV] = (objLowPoint[objV] < objLowPoint[objW] ? objLowPoint[objV] : objLowPoint[objW]);
				}
				else
				{
					objLowPoint[objV] = (objLowPoint[objV] < objDfsNum[objW] ? objLowPoint[objV] : objDfsNum[objW]);
				}
			}
		}

		/// <summary>
		/// Orders edges by their endpoints' SeqIds regardless of direction: smaller endpoint first,
		/// then larger. Example: 5-&gt;2 becomes (2,5) and 2-&gt;7 stays (2,7), so the result is
		/// -1.
		/// </summary>
		private static int CompareEdgesUndirected(GmpEdge objEdge1, GmpEdge objEdge2)
		{
            int lngSrc1 = objEdge1.Source.SeqId;
            int lngDst1 = objEdge1.Target.SeqId;
            if (lngSrc1 > lngDst1)
            {
                int lngTemp = lngSrc1;
                lngSrc1 = lngDst1;
                lngDst1 = lngTemp;
            }
            int lngSrc2 = objEdge2.Source.SeqId;
            int lngDst2 = objEdge2.Target.SeqId;
            if (lngSrc2 > lngDst2)
            {
                int lngTemp = lngSrc2;
                lngSrc2 = lngDst2;
                lngDst2 = lngTemp;
            }
            int lngResult = 0;
            if (lngSrc1 < lngSrc2)
            {
                lngResult = -1;
            }
            else if (lngSrc1 > lngSrc2)
            {
                lngResult = 1;
            }
            else if (lngDst1 < lngDst2)
            {
                lngResult = -1;
            }
            else if (lngDst1 > lngDst2)
            {
                lngResult = 1;
            }
            else
            {
                lngResult = 0;
            }
			return lngResult;
		}
		#endregion
    }

}
