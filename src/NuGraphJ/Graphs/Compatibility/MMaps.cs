using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
	{
	/// <summary>
	/// Some useful functions for graphs which are represented as a map on a surface, i.e. by combinatorial embeddings.
	/// </summary>
	public static class MMaps
	{
		// ******************************************* MAP FUNCTIONS *******************************************
		/// <summary> 
        /// Returns True if the graph is an undirected graph which is embedded in a surface as a map, i.e. if it is represented by combinatorial embeddings.
        /// Complexity O(|E|).
        /// </summary>
        /// <param name="Graph"> input graph </param>
        /// <returns> true iff Graph is a map. </returns>
		public static bool IsMap(GmpGraph Graph)
        {
            // A map here is a directed graph in which every edge has a reversal edge; undirected
            // graphs are rejected.
            if (!Graph.IsDirected)
            {
				return false;
            }
            // An odd edge count cannot be split into reversal pairs.
            if (Graph.EdgeCount % 2 > 0)
            {
				return false;
            }
            foreach (GmpEdge Edge in Graph.AllEdges)
            {
                if (Edge.Reversal == null)
					return false;
            }
			return true;
		}


		/// <summary>
		/// Converts a graph into a map by making all edges bidirectional. 
		/// </summary>
		/// <returns>true iff all edges e have setReversal(e)=e. </returns>
		public static bool MakeMap(GmpGraph Graph)
        {
			if (IsMap(Graph))
            {
				return true;
            }

			// 1. Create two list of non-bidrectional edges. One would suffice, but now we have just the same name.

			GmpEdgeList E0 = new GmpEdgeList();
			foreach (GmpEdge Edge in Graph.AllEdges)
            {
                if (Edge.Reversal == null)
					E0.AddLast(Edge);
            }
			// E1 holds the same edges; sorted by target then source, it lets a merge pair each
			// u->v in E0 with a v->u in E1.
			GmpEdgeList E1 = new GmpEdgeList(E0);
			E1.Reverse();

			// 2. sort lists to (source-) target comparison order

			E0.Sort(new Comparers.GmpCompareEdgesST());
			E1.Sort(new Comparers.GmpCompareEdgesTS());

			// 3. now we can search E0 and E1 simultaneously and remove one from E0 iff a self-inverse

			int InitEdgeCount = E0.Count;
			int EdgesToDelete = 0;

			// Merge walk: each step drops exactly one front edge or pairs two, so the loop ends
			// after at most 2 * count steps.
			while (E0.Count > 0 & E1.Count > 0)
            {
				// compare front elements, if one is a self-inverse then remove it from the list of non-bidirectional front edges

				GmpEdge E0Front = E0.First;
				GmpEdge E1Front = E1.First;

				// A front edge may have gained a reversal during this walk, so it is skipped
				// instead of being paired again.
				if (E0Front.Reversal != null)
                {
					E0.RemoveFirst();

                }	// E0[0] has a reversal ----> remove from candidate list
				else if (E1Front.Reversal != null)
                {
					E1.RemoveFirst();

                }	// E1[0] has a reversal ----> remove from candidate list
				else if (E1Front.Target == E0Front.Source)
                {
					// high prioritized, might be reversals

					if (E1Front.Source == E0Front.Target)
                    {
						E0.RemoveFirst();
						E1.RemoveFirst();
						// A self-loop meets itself in both lists and is dropped without pairing,
						// so a graph with loops makes the result false.
						if (E0Front != E1Front)
                        {
							Graph.SetReversal(E0Front, E1Front);
							// Two counted edges per pair; true only if every edge lacking a
							// reversal was paired, e.g. 4 such edges need 2 pairs.
							EdgesToDelete = EdgesToDelete + 2;
                        }
						
                    }
					else if (E1Front.Source.SeqId < E0Front.Target.SeqId)
                    {
						E1.RemoveFirst();

                    }
					else
                    {
						E0.RemoveFirst();

                    }
                } 
				else if (E1Front.Target.SeqId < E0Front.Source.SeqId)
                {
					E1.RemoveFirst();

                }
				else
                {
					E0.RemoveFirst();

                }
            }

			// 4 compare edge counts

			return (EdgesToDelete == InitEdgeCount);
		}




		/// <summary>
		/// creates the missing reversals of edges. out variable NewEdges: created reversal edges.
		/// </summary>
		/// <param name="Graph"> the graph to be made a map. </param>
		public static void MakeMap2(GmpGraph Graph, GmpEdgeList NewEdges)
        {
			NewEdges.Clear();
			if (!MakeMap(Graph))
            {
				// A copy is iterated because CreateEdge adds to AllEdges.
				List<GmpEdge> E0 = new List<GmpEdge>(Graph.AllEdges);
                foreach (GmpEdge Edge0 in E0)
                {
                    if (Edge0.Reversal == null)
                    {
						GmpEdge Edge1 = Graph.CreateEdge(Edge0.Target, Edge0.Source);
						Graph.SetReversal(Edge0, Edge1);
						NewEdges.AddLast(Edge1);
                    }
                }
            }
		}



		/// <summary>
		/// triangulates map, i.e. splits every face into triangles.
		/// </summary>
		/// <param name="Graph"> the map to be triangulated. </param>
		public static void TriangulateMap(GmpGraph Graph, GmpEdgeList NewEdges)
        {
			NewEdges.Clear();

			int I, N;
			// 0. ensure that Graph is connected

			GmpNode V;
			GmpEdge E1, E2, E3, E4;
			{
				GmpNodeMap<int> compMap = new GmpNodeMap<int>();
				N = MComponents.ConnectedComponents(Graph, compMap);

				// Each extra component is joined to the component of the first node by one new
				// edge pair, making the graph connected.
				if (N > 1)
				{
					bool[] adm = new bool[N + 1];
					V = Graph.AllNodes.First;
					for (I = 1; I <= N; I++)
						adm[I] = (I == compMap[V]);

					foreach (GmpNode F in Graph.AllNodes)
					{
						if (!adm[compMap[F]])
						{
							E1 = Graph.CreateEdge(V, F);
							E2 = Graph.CreateEdge(F, V);
							Graph.SetReversal(E1, E2);
							NewEdges.AddLast(E1);
							NewEdges.AddLast(E2);
							adm[compMap[F]] = true;
						}
					}
				}
			}

			// 1. precondition: G is a map or can be made a map by MakeMap.
			if (!MakeMap(Graph))
				throw new GmpException("Graph is not a map");

			// 2. triangulate all nodes
			
			{
				// done marks neighbours of v; it is reset after each v so marks never leak to the
				// next node.
				GmpNodeMap<bool> done = new GmpNodeMap<bool>(Graph.AllNodes, false);
				foreach (GmpNode v in Graph.AllNodes)
				{
					//set of adjacent nodes
					List<GmpEdge> adj1 = new List<GmpEdge>(v.AdjEdges);
					foreach (GmpEdge e in adj1)
						done[e.Target] = true;

					//traverse edges in reverse face cycle order
					foreach (GmpEdge e1 in adj1)
					{//foreach pair of (reverse-) cyclic-ordered edges 
						E1 = e1;
						E2 = E1.FaceCycleSucc;
						E3 = E2.FaceCycleSucc;

						// Faces that already touch v within three steps are triangles or adjacent
						// to v and need no new edge.
						if (v == E1.Target || v == E2.Target || v == E3.Target)
							continue;

						//while adjacent nodes are not triangulated
						while (E3.Target != v)
						{
							GmpNode u = E2.Target;

							// An unmarked u gets a new edge pair to v; a marked u would give a
							// parallel edge, so the diagonal skips v instead.
							if (!done[u])
							{//not triangulated yet
								done[u] = true;
								E4 = Graph.CreateEdge2(E3, v, GmpListPos.After);
								E1 = Graph.CreateEdge2(E1, u, GmpListPos.After);
								Graph.SetReversal(E4, E1);
								NewEdges.AddLast(E4);
								NewEdges.AddLast(E1);
								E2 = E3;
								E3 = E2.FaceCycleSucc;
							}
							else
							{//u is already triangulated
								E3 = E3.FaceCycleSucc;
								E4 = Graph.CreateEdge2(E3, E2.Source, GmpListPos.After);
								E2 = Graph.CreateEdge2(E2, E3.Source, GmpListPos.After);
								Graph.SetReversal(E4, E2);
								NewEdges.AddLast(E4);
								NewEdges.AddLast(E2);
							}
						}
					}

					foreach (GmpEdge e in v.AdjEdges)
						done[e.Target] = false;
				}
			}
		}


		/// <summary>
		/// triangulates map, i.e. splits every face into triangles, keeping the "outer" face given by OuterEdge.
		/// </summary>
		public static void TriangulateMap2(GmpGraph Graph, GmpEdge OuterEdge, GmpEdgeList NewEdges)
        {
			// stage 1: store edges of the "outer" face -----------------------------------------------------
			GmpEdgeList outerFaceEds = new GmpEdgeList();
			// The outer face is recorded before triangulation, because triangulation changes the
			// FaceCycleSucc links.
			GmpEdge oE = OuterEdge;
			do
			{
				outerFaceEds.AddLast(oE);
				oE = oE.FaceCycleSucc;
			} while (oE != OuterEdge);

			// stage 3: triangulate -------------------------------------------------------------------------------------

			TriangulateMap(Graph, NewEdges);

			// stage 4: triangulate "outer face" ------------------------------------------------------------------------

			GmpEdgeList outerReversalEds = new GmpEdgeList();
			// Each pass walks one resulting face that contains a former outer edge and collects
			// new edges lying on it.
			while (outerFaceEds.Count > 0)
            {
				oE = outerFaceEds.RemoveFirst();
				GmpEdge E0 = oE;
				do
				{
					if (outerFaceEds.Contains(E0))
						outerFaceEds.Remove(E0); // get edges of the outer face
					else if (NewEdges.Contains(E0))
						outerReversalEds.AddLast(E0); // collect newly created edges at the outer face

					E0 = E0.FaceCycleSucc;
				} while (E0 != oE);
			}

			// stage 5: remove newly appear edges at the outer face -----------
			while (outerReversalEds.Count > 0)
            {
				// Removing these edges merges the outer face back; they are also dropped from
				// NewEdges so it lists only edges kept.
				GmpEdge E0 = outerReversalEds.RemoveFirst();
				NewEdges.Remove(E0);
				Graph.DeleteEdge(E0);
			}
		}



		// ******************************************** SINGULAR GENUS ********************************************
		/// <summary>
		/// Returns the (singular) genus of the map. Genus is only allowed to be >=1 for non-positive orientable manifolds.
		/// </summary>
		public static int Genus(GmpGraph Graph)
        {
			if (!IsMap(Graph))
            {
				throw new GmpException("Graph is not a map");
            }

			int V = Graph.NodeCount;
			if (V == 0)
				return 0;
			int E = Graph.EdgeCount;
			int B = 0;
			// Nodes with out-degree 0 are counted as isolated nodes in the Euler formula.
			foreach (GmpNode v in Graph.AllNodes) {
				if (v.OutDegree == 0)
					B++;
			}
			{
				GmpNodeMap<int> nodemap = new GmpNodeMap<int>();
				int C = MComponents.ConnectedComponents(Graph, nodemap); 
				int F = 0;
				GmpEdgeMap<bool> used = new GmpEdgeMap<bool>(Graph.AllEdges, false);
				{
					foreach (GmpEdge e in Graph.AllEdges) {
						if (!used[e]) {
							GmpEdge f = e;
							do {
								used[f] = true;
								f = f.FaceCycleSucc;
							} while (f != e);
							F++;
						}
					}
				}

				
				// Euler's formula on a map with E/2 undirected edges; e.g. a triangle: E=6, V=3,
				// B=0, F=2, C=1 gives (3-3-0-2+2)/2 = 0.
				return (E / 2 - V - B - F + 2 * C) / 2;
			}
		}

		// **************************************** PLANARITY BY TOPOLOGICAL::GENUST ****************************************
		/// <summary>
		/// Returns True iff Graph is a map and has genus = 0.
		/// </summary>
		/// <param name="Graph"> the graph to be tested. </param>
		public static bool IsPlanarMap(GmpGraph Graph)
        {
			if (!IsMap(Graph))
				return false;
			return (Genus(Graph) == 0);
		}




		/// <summary>
		/// dualizes map.
		/// </summary>
		/// <param name="Map"> the map to be dualized. </param>
		/// <returns> the dual map. </returns>
		public static GmpGraph MakeDualMap(GmpGraph Map)
        {
			return MakeDualMap(Map, false);
		}


		/// <summary>
		/// dualizes map.
		/// </summary>
		public static GmpGraph MakeDualMap(GmpGraph Map, bool ComputeDualFaces)
        {
			// Faces must be up to date, since each face becomes one dual node.
			Map.ComputeFaces();

			GmpGraph DualMap = new GmpGraph();
			DualMap.GraphProp = Map;

			GmpFaceMap<GmpNode> FaceToNode = new GmpFaceMap<GmpNode>();

			foreach (GmpFace Face in Map.AllFaces)
            {
				FaceToNode[Face] = DualMap.CreateNodeWithData(Face);
            }
			GmpEdgeMap<GmpEdge> EdgeMap = new GmpEdgeMap<GmpEdge>();
            foreach (GmpFace Face in Map.AllFaces)
            {
				GmpNode V = FaceToNode[Face];
                foreach (GmpEdge Edge in Face.AdjEdges)
                {
					// Each edge crosses to the face of its reversal; this assumes the input is a
					// map, or Reversal is null.
					GmpFace Opp = Edge.Reversal.AdjFace;
					EdgeMap[Edge] = DualMap.CreateEdgeWithData(V, FaceToNode[Opp], Edge);
                }
            }
            foreach (GmpEdge Edge in Map.AllEdges)
            {
				// Dual edges inherit the reversal pairing, so the dual is itself a map.
				DualMap.SetReversal(EdgeMap[Edge], EdgeMap[Edge.Reversal]);
            }

			// compute (dualized) faces
			if (ComputeDualFaces)
            {
				DualMap.ComputeFaces();
                foreach (GmpFace Face in DualMap.AllFaces)
                {
					GmpEdge First = Face.AdjEdges.First;
					// Edge data of a dual edge is the primal edge; its target is the primal node
					// enclosed by this dual face.
					GmpEdge Second = (GmpEdge)DualMap[First];
					GmpNode V = Second.Target;
					DualMap[Face] = V;	// node data of the face is set to the interior dual node
                }
            }
			return DualMap;
		}
	}
}
