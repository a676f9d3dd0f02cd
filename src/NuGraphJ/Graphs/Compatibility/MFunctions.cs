using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
	{
	/// <summary>
	/// Some useful functions.
	/// </summary>
	public static class MFunctions
	{
		/// <summary>
		/// Computes a topological order of the directed graph <c>Graph</c> and returns <c>true</c> if one exists, i.e. if the graph is acyclic.
		/// If the graph contains a directed circuit then <c>false</c> is returned.
		/// </summary>
		/// <param name="Graph"> the directed graph. </param>
		/// <param name="Order"> out: the order of the nodes. </param>
		public static bool TopologicalOrder(GmpGraph Graph, GmpNodeMap<int> Order)
        {
			// Order is cleared and every node reset to 0 below, so a node left at 0 after the loop
			// lies on or behind a directed circuit.
			Order.Clear();
			GmpNodeMap<int> InDegree = new GmpNodeMap<int>();
			NgQueue<GmpNode> Queue = new NgQueue<GmpNode>();

			// Store node indegrees in the node map InDegree and
			// initialise the queue with all nodes with indegree 0.

			foreach (GmpNode V in Graph.AllNodes)
            {
				Order[V] = 0;
				// A working copy of the indegree is decremented, so the graph itself is never
				// modified.
				InDegree[V] = V.InDegree;
				if (V.InDegree == 0)
					Queue.Enqueue(V);
            }

			// Compute the order

			int i = 0;	// counter
            // Kahn's method: a node is enqueued exactly once, when its last incoming edge is
            // consumed; nodes on a cycle never reach 0 and are never numbered.
            while (Queue.Count > 0)
            {
				GmpNode V = Queue.Dequeue();

				// assign the next number and delete V and all its outgoing edges
				// from the graph (we do not really delete them only "pretend" this)

				i++;
				// Numbers start at 1, so 0 stays free to mean "not ordered".
				Order[V] = i;

				// pretend to delete V and all its outgoing edges

				foreach (GmpEdge E in V.OutEdges)
                {
					GmpNode W = E.Target;
					// Parallel edges are each counted in InDegree and each decremented here, so
					// duplicates are handled correctly.
					InDegree[W]--;		// W gets one incoming edge less...
					if (InDegree[W] == 0)
						Queue.Enqueue(W);	// W has no incoming edges, has to be coped with
                }
            }

			// check if we found a topological order

			return (i == Graph.NodeCount);
		}



		/// <summary>
		/// 	Sorts the nodes of a biconnected DAG such that
		///		<ul>
		///		<li> all edges go from left to right.</li>
		///		<li> The first node is the start node S </li>
		///		<li> The last node is the destination node T. </li>
		///		</ul>
		///		<para>Complexity O(|V|+|E|).  </para>
		///		<para>
		///		Literature: Takao Ohkawa: Automatic Layout of Bipolar Directed Graphs.
		///		IEEE TRansactions on Systems, Man and Cybernetics, Vol. 15, No. 1, 1985, pp 149-...
		///		</para>
		/// </summary>
		/// <param name="Graph"> A bipolar graph, i.e. Graph is a biconnected DAG and S, T are the unique source and target nodes in Graph. </param>
		/// <param name="S"> Source node of Graph.</param>
		/// <param name="T"> Target node of Graph.</param>
		/// <param name="Order"> out variable, the order of the nodes </param>
		public static void BiPolarOrder(GmpGraph Graph, GmpNode S, GmpNode T, GmpNodeMap<int> Order)
        {
			// Preparations

			if (S == T)
            {
				// With S == T the added T->S edge below would be a self-loop and the order could
				// not put S first and T last.
				throw new GmpException("Coincident s-t nodes");
            }

			// The temporary edge T->S closes the graph into a cycle so the DFS from S reaches T
			// early; it must be deleted before returning.
			GmpEdge ST = Graph.CreateEdge(T, S);	// G = G + st
			GmpNodeMap<int> DfsNum = new GmpNodeMap<int>(Graph.AllNodes, 0);
			GmpNodeMap<int> LowNum = new GmpNodeMap<int>(Graph.AllNodes, 0);
			GmpNodeMap<GmpNode> LowNode = new GmpNodeMap<GmpNode>(Graph.AllNodes, null);
			GmpNodeMap<GmpNode> Parent = new GmpNodeMap<GmpNode>(Graph.AllNodes, null);
			// +1 / -1 marks on which side of its parent a node was placed; the sign of a node's
			// LowNode decides where its child goes.
			GmpNodeMap<int> TempNodeMap = new GmpNodeMap<int>(Graph.AllNodes, +1);
			GmpNodeList OrderList = new GmpNodeList();

			// Comupte a preodered DFS numbering of the nodes
			// Compute LowNum and LowNode (as defined by the above paper)
			// Compute Parent of each node in the DFS tree

			int DfsCounter = 0;
			// DfsNum of 0 means unvisited, so the DFS relies on the maps being initialised to 0
			// above.
			BiPolarOrderDfs(S, ref DfsCounter, DfsNum, LowNum, LowNode, Parent);

			// Now sort the nodes w.r.t. DfsNum

			List<GmpNode> L = new List<GmpNode>(Graph.AllNodes);
			// Nodes are processed in DFS preorder, so every parent is already in OrderList when
			// its child is inserted next to it.
			NgList.Sort(L, new NgDictionaryComparer<GmpNode, int>(DfsNum));

			// Now order the nodes

			TempNodeMap[S] = -1;
			// S and T are seeded first; every other node is then placed directly beside its
			// already placed DFS parent.
			OrderList.AddLast(S);
			OrderList.AddLast(T);
            foreach (GmpNode V in L)
            {
				if (V != S && V != T)
                {
					GmpNode W = Parent[V];
					// If the low node sits on the "+" side, V goes after its parent and the parent
					// gets "-"; otherwise V goes before it and the parent gets "+".
					if (TempNodeMap[LowNode[V]] > 0)
                    {
						OrderList.AddAfter(V, W);
						TempNodeMap[W] = -1;
                    }
					else
                    {
						OrderList.AddBefore(V, W);
						TempNodeMap[W] = +1;
                    }
                } 
            }

			// assign the bipolaron order in Order[]

			DfsCounter = 0;
			// Order is renumbered 1..n by list position, so S gets 1 and T gets n.
			Order.Clear();
			foreach (GmpNode V in OrderList)
            {
				DfsCounter++;
				Order[V] = DfsCounter;
            }

			// delete edge st in Graph

			Graph.DeleteEdge(ST);
		}


		/// <summary>
		/// Computes a preordered DFS numbering of the nodes. Computes LowNum and LowNode (as defined by the above paper).
		/// Computes Parent of each node in the DFS tree.
		/// </summary>
		/// <param name="objV"> node to start DFS from. </param>
		/// <param name="lngDfsCount"> current recursion level </param>
		/// <param name="objDfsNum"> DFS num of node objV </param>
		/// <param name="objLowNum"> lowNum of node objV </param>
		/// <param name="objLowNode"> lowNode of node objV </param>
		/// <param name="objParent"> parent node of node objV in the DFS tree </param>
		private static void BiPolarOrderDfs(GmpNode objV, 
			ref int lngDfsCount, 
			GmpNodeMap<int> objDfsNum, 
			GmpNodeMap<int> objLowNum, 
			GmpNodeMap<GmpNode> objLowNode, 
			GmpNodeMap<GmpNode> objParent)
        {
			lngDfsCount++;
			objDfsNum[objV] = lngDfsCount;
			objLowNum[objV] = lngDfsCount;
			objLowNode[objV] = objV;

			// Adjacent edges are scanned from last to first; changing this direction changes the
			// DFS tree and thus the resulting order.
			for (GmpEdge objE = objV.UEdges.Last; objE != null; objE = objV.UEdges.Pred(objE))
            {
				GmpNode objW = objE.Opposite(objV);
				if (objDfsNum[objW] == 0)
                {
					objParent[objW] = objV;
					BiPolarOrderDfs(objW, ref lngDfsCount, objDfsNum, objLowNum, objLowNode, objParent);
					// LowNum takes the smallest DfsNum reachable from the subtree, and LowNode
					// follows it so the node itself is known.
					if (objLowNum[objW] < objLowNum[objV])
                    {
						objLowNum[objV] = objLowNum[objW];
						objLowNode[objV] = objLowNode[objW];
                    }
                }
				else if ((objW != objParent[objV]) && (objDfsNum[objW] < objLowNum[objV]))
                {
					objLowNum[objV] = objDfsNum[objW];
					objLowNode[objV] = objW;
                }
            }
        }




		// MINIMUM SPANNING TREE COMPUTATION 
		/// <summary>
		/// Computes the minimum spanning tree of the input graph and returns its edges in order of their insertion.
		/// </summary>
		/// <param name="Graph"> the input graph. </param>
		/// <param name="CompareEdges"> the comparison strategy. </param>
		/// <returns> edges of the min-span-tree in order of their insertion. </returns>
		public static GmpEdgeList MinimumSpanningTree(GmpGraph Graph, IComparer<GmpEdge> CompareEdges)
        {
			GmpEdgeList MST = new GmpEdgeList();
			// Union-find over the nodes; two nodes in the same block are already connected by tree
			// edges.
			NgPartition<GmpNode> Partition = new NgPartition<GmpNode>(Graph.AllNodes);

			GmpEdgeList SortedEdges = new GmpEdgeList(Graph.AllEdges);
			// Kruskal: edges are taken in increasing comparer order, so the comparer defines
			// "minimum"; ties keep whatever order Sort gives.
			SortedEdges.Sort(CompareEdges);

            foreach (GmpEdge Edge in SortedEdges)
            {
				GmpNode Source = Edge.Source;
				GmpNode Target = Edge.Target;

				// An edge joining two nodes already in one block would close a cycle and is
				// skipped; for a disconnected graph the result is a spanning forest.
				if (!Partition.SameBlock(Source, Target))
                {
					MST.AddLast(Edge);
					Partition.UnionBlocks(Source, Target);
				}
			}

			return MST;
		}




		// SHORTEST PATH COMPUTATION 
		/// <summary>
		/// Computes the shortest path tree of the graph G starting at the specified node, Source.
		/// Dist is an out variable and can be reused for several computations of shortest paths, Computation time O(|E| log |E|).
		/// </summary>
		/// <param name="Graph"> the input graph. </param>
		/// <param name="Source"> the source. </param>
		/// <param name="Cost"> cost of each edge. </param>
		/// <param name="Dist"> distance of a node from the source node Source. </param>
		/// <param name="Pred"> predecessor of a node in the shortest path tree. </param>
		public static void ShortestPath(GmpGraph Graph, GmpNode Source, GmpEdgeMap<double> Cost, GmpNodeMap<double> Dist, GmpNodeMap<GmpEdge> Pred)
        {
			// initialize maps

			Dist.Initialise(Graph.AllNodes, 0.0);
			Pred.Initialise(Graph.AllNodes, null);

			// create heap

			GmpNodeMap<double> objDistFinal = Dist;
			// Heap priority is read from Dist at enqueue time; later improvements enqueue the node
			// again instead of decreasing its key.
			NgBinaryQueue<GmpNode, double> Queue = new NgBinaryQueue<GmpNode, double>((GmpNode v) => objDistFinal[v]);

			// Source keeps Dist 0 and Pred null; unreached nodes also keep Dist 0 and Pred null,
			// so Pred, not Dist, shows reachability.
			Queue.Enqueue(Source);
            while (Queue.Count > 0)
            {
				// get next item and distance

				GmpNode Node = Queue.Dequeue();
				double DistAct = Dist[Node];
                // Edges are used in both directions via Opposite, so the graph is treated as
                // undirected.
                foreach (GmpEdge Edge in Node.AdjEdges)
                {
					GmpNode Opposite = Edge.Opposite(Node);
					double DistNew = DistAct + Cost[Edge];

					// A null Pred means "not yet reached"; Source is excluded because its Pred
					// stays null although it is reached.
					if (Pred[Opposite] == null && Opposite != Source)
                    {
						Dist[Opposite] = DistNew;
						Pred[Opposite] = Edge;
						Queue.Enqueue(Opposite);
                    }
					else if (DistNew < Dist[Opposite])
                    {
						Dist[Opposite] = DistNew;
						Pred[Opposite] = Edge;
						Queue.Enqueue(Opposite);
                    }
                }
            }
        }



		/// <summary> 
		///  Returns true if the graph is loop-free and without parallel edges.
		/// </summary>
		/// <param name="Graph"> input graph </param>
		/// <returns> true if the graph is loop-free and without parallel edges, false otherwise. </returns>
		public static bool IsSimple(GmpGraph Graph)
        {
			return IsSimple(Graph, null);	// null: no out edge list .. parallel edges not required
		}


		/// <summary>
		/// Sets ParallelEdges to the list of edges not fullfilling the simplicity condition
		/// and returns true iff the graph is loop-free and has no parallel edges.
		/// </summary>
		public static bool IsSimple(GmpGraph Graph, GmpEdgeList ParallelEdges)
        {
			// A throwaway list is used when the caller passes null, since the sort and scan need a
			// list either way.
			GmpEdgeList PEdges = ParallelEdges ?? new GmpEdgeList();	// if out variable parallel edges == null, create a new list as comparison list 

			PEdges.Clear();

			// create list of all non-trivial edges in G


			bool LoopFree = true;
			foreach (GmpEdge Edge in Graph.AllEdges)
            {
				if (!Edge.IsSelfLoop)
					PEdges.AddLast(Edge);
				else
					LoopFree = false;
            }
			// Fewer than two non-loop edges cannot contain a parallel pair.
			if (PEdges.Count < 2)
            {
				PEdges.Clear();	// No parallel edge
				return LoopFree;
            }

			// Now sort edges to source-target lists (comparison shold be a comparison based on source- and target seq ids)

			PEdges.Sort(new Comparers.GmpCompareEdgesST());

			// check for identical edges: test whether ss==ss' and tt==tt'

			int ParallelEdgeCount = 1;

			// After the ST sort, edges with equal source and target are adjacent; runs of length 1
			// are removed, runs of length 2 or more stay.
			GmpEdge E0 = PEdges.First;
			GmpEdge E1 = PEdges.Succ(E0);

            while (E1 != null)
            {
                // Only same-direction duplicates count; A->B and B->A are not considered parallel
                // here.
                if (E0.Source == E1.Source && E0.Target == E1.Target)
                {
					ParallelEdgeCount++;
				}
				else
                {
					if (ParallelEdgeCount == 1)
						PEdges.Remove(E0);

					ParallelEdgeCount = 1;
				}

				// Succ is read from E0 after a possible removal of the previous E0, so removal
				// must not break the link from E1.
				E0 = E1;
				E1 = PEdges.Succ(E0);
			}

			// The last run is not closed inside the loop and is handled here.
			if (ParallelEdgeCount == 1)
				PEdges.Remove(E0);

			// now: P empty --> no parallel edges

			return LoopFree && (PEdges.Count == 0);
		}



		/// <summary>
		/// removes edges that destroys graph simpliciy and returns true + iff original graph is simple.
		/// </summary>
		public static bool MakeSimple(GmpGraph Graph)
        {
			return MakeSimple(Graph, null);
		}

		/// <summary>
		/// Make the graph simple, returns list of additional parallel edges. 
		/// </summary>
		public static bool MakeSimple(GmpGraph Graph, GmpEdgeList ParallelEdges)
        {
			GmpEdgeList parallelEds1 = ParallelEdges ?? new GmpEdgeList();	// if out variable ParallelEdges == null, create a new list as comparison list 

			// collect edges to be removed

			parallelEds1.Clear();
			// Self-loops are left in the graph, but they make the result false.
			bool lblnSimple = IsSimple(Graph, parallelEds1);

			// now delete edges
			GmpEdge objE0 = parallelEds1.First;

			GmpEdge objE1 = null;
			// For each run of parallel edges the first edge is kept and the following ones with
			// the same source and target are deleted.
			while (objE0 != null)
			{
				objE1 = parallelEds1.Succ(objE0);
				while (objE1 != null)
				{
					if (objE0.Source == objE1.Source && objE0.Target == objE1.Target)
					{
						parallelEds1.Remove(objE1);
						Graph.DeleteEdge(objE1);
						// Succ of objE0 is re-read because objE1 has just been removed from the
						// list.
						objE1 = parallelEds1.Succ(objE0);
					}
					else
					{
						objE1 = null;
					}
				}

				objE0 = parallelEds1.Succ(objE0);
			}

			return lblnSimple;
		}

		/// <summary>
		/// Returns true if the graph is loop free, that is if it has no self-loops.
		/// </summary>
		public static bool IsLoopFree(GmpGraph Graph)
        {
			return IsLoopFree(Graph, null);
		}


		/// <summary>
		/// out: if not null, the list of self loops is returned, returns true iff the graph is loop free
		/// </summary>
		public static bool IsLoopFree(GmpGraph Graph, GmpEdgeList SelfLoops)
        {
			if (SelfLoops != null)
				SelfLoops.Clear();

			bool LoopFree = true;
            foreach (GmpEdge Edge in Graph.AllEdges)
            {
                if (Edge.IsSelfLoop)
                {
					LoopFree = false;
					if (SelfLoops != null)
						SelfLoops.AddLast(Edge);
                }
            }
			if (SelfLoops != null)
				SelfLoops.Sort(new Comparers.GmpCompareEdgesST());	// sort edges to s-t-lists

			return LoopFree;
        }


		/// <summary>
		/// removes all loops from graph and returns true iff graph was loop-free. 
		/// </summary>
		public static bool MakeLoopFree(GmpGraph Graph)
        {
			return MakeLoopFree(Graph, null);
		}


		/// <summary>
		/// removes all loops from graph and returns true iff graph was loop-free. out: nodes connected by a loop.
		/// </summary>
		public static bool MakeLoopFree(GmpGraph Graph, GmpNodeList LoopNodes)
        {
			if (LoopNodes != null)
				LoopNodes.Clear();

			bool LoopFree = true;
			// Edges are deleted in this loop, so it walks a copy of AllEdges.
			foreach (GmpEdge E in new GmpEdgeList(Graph.AllEdges))
            {
                if (E.IsSelfLoop)
                {
					LoopFree = false;
					// Each node is recorded once even if it carries several loops.
					if (LoopNodes != null && !LoopNodes.Contains(E.Source))
						LoopNodes.AddLast(E.Source);
					Graph.DeleteEdge(E);
                }
            }

			return LoopFree;
		}
	}
}
