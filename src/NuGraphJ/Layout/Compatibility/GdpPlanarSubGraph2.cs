using System;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// Adapted from GdpPlanarSubGraph class, intended to work on a GmpGraph.
	/// Class for computing a maximal (w.r.t. inclusion) planar subgraph of a given graph.
	/// The result is, in general, not optimal, i.e. not a maximum planar subgraph.
	/// </summary>
	public class GdpPlanarSubGraph2
	{
		private GmpGraph mobjGraph;			// The input graph (object reference).
		private GmpEdgeList mobjNonPlanarEdges;		// The edges not belonging to the planar subgraph.
		private double mdblAlpha;					// The parameter alpha.
		private int mlngMaxIter;					// The maximum number of iterations.
		private int mlngRandomSeed;				// The random seed.
		private double mdblMaxRunTime;				// The maximum runtime in seconds.
		private double mdblRunTime;				// The usage CPU time in seconds.
		private bool mblnEmbed;					// Flags whether to create an embedding or not.

		/// <summary>
		/// Constructor.
		/// </summary>
		public GdpPlanarSubGraph2() : base()
		{
			mobjGraph = null;
			mobjNonPlanarEdges = null;
			mdblAlpha = 0;
			mlngMaxIter = 64;
			mlngRandomSeed = 0;
			mdblMaxRunTime = 60;
			mdblRunTime = 0;
			mblnEmbed = false;
		}

		// READ-ONLY PROPERTIES.

		/// <summary>
		/// The graph the size of the planar subgraph refers to.
		/// </summary>
		public GmpGraph Graph
		{
			get
			{
				return mobjGraph;
			}
		}

		/// <summary>
		/// A list of pairs of edges not belonging to the planar subgraph.
		/// 
		/// Each edge in this list is directly followed by its reversal.
		/// </summary>
		public GmpEdgeList NonPlanarEdges
		{
			get
			{
				return mobjNonPlanarEdges;
			}
		}

		// READ-WRITE PROPERTIES.

		/// <summary>
		/// The parameter alpha.		
		/// </summary>
		public double Alpha
		{
			get
			{
				return mdblAlpha;
			}
			set
			{
				mdblAlpha = value;
			}
		}


		/// <summary>
		/// The maximum number of iterations.
		/// </summary>
		public int MaxIter
		{
			get
			{
				return mlngMaxIter;
			}
			set
			{
				mlngMaxIter = value;
			}
		}


		/// <summary>
		/// The random seed.
		/// </summary>
		public int RandomSeed
		{
			get
			{
				return mlngRandomSeed;
			}
			set
			{
				mlngRandomSeed = value;

			}
		}


		/// <summary>
		/// The maximum runtime in seconds.
		/// </summary>
		public double MaxRunTime
		{
			get
			{
				return mdblMaxRunTime;
			}
			set
			{
				mdblMaxRunTime = value;
			}
		}

		// READ-ONLY PROPERTIES.

		/// <summary>
		/// The usage CPU time in seconds.
		/// </summary>
		public double RunTime
		{
			get
			{
				return mdblRunTime;
			}
		}

		// READ-WRITE PROPERTIES.

		/// <summary>
		/// Flags whether to create an embedding or not.
		/// </summary>
		public bool Embed
		{
			get
			{
				return mblnEmbed;
			}
			set
			{
				mblnEmbed = value;
			}
		}


		/// <summary>
		/// Performs the planar subgraph computation.
		/// 
		/// The parameter Embed of this class specifies whether an embedding is to be created.
		/// </summary>
		/// <returns>The list of edges not belonging to the planar subgraph, each followed by its reversal.</returns>
		public GmpEdgeList DoPlanarSubGraph(GmpGraph Graph)
		{
			// Initialisation.
			mobjGraph = Graph;
			mobjNonPlanarEdges = new GmpEdgeList();

			// Test for planarity.
			if (MPlanarHT.PlanarHT2(mobjGraph, mblnEmbed))
			{
				mdblRunTime = 0;
			}
			else
			{
				FindPlanarSubBlock();
				ReConnectBlock();
			}

			return mobjNonPlanarEdges;

		}

		/// <summary>
		/// Computes the planar subgraph.
		/// </summary>
		private void FindPlanarSubBlock()
		{
			// Initialisation.
			int lngRandomSeed;

			// A negative seed asks for a fresh random seed on every run; zero selects a fixed seed
			// so repeated runs give the same subgraph; a positive seed is passed through
			// unchanged.
			if (mlngRandomSeed < 0)
			{
				Random objRandom = new Random();
				// A random seed in the range 1 .. int.MaxValue.
				lngRandomSeed = objRandom.Next(int.MaxValue) + 1;
			}
			else if (mlngRandomSeed == 0)
			{
				lngRandomSeed = 270001;
			}
			else
			{
				lngRandomSeed = mlngRandomSeed;
			}

			int lngL;
			GmpNodeMap<int> gmpNodeNumberMap;		// Mapping from nodes to numbers (in an arbitrary order).

			// Initialize the structure.
			lngL = mobjGraph.AllEdges.Count / 2;
			PlanarSubGraphEngine objPlanarSubGraphEngine = new PlanarSubGraphEngine();
			objPlanarSubGraphEngine.Initialise(
					mobjGraph.NodeCount,
					lngL);

			// Set all necessary options.
			if (mdblAlpha < 0)
			{			// Use default alpha.
				// A negative alpha means "use the default", which depends on graph size: 0.5 below
				// 30 nodes, 0.1 otherwise.
				objPlanarSubGraphEngine.Alpha = mobjGraph.NodeCount < 30 ? 0.5 : 0.1;
			}
			else
			{
				objPlanarSubGraphEngine.Alpha = mdblAlpha;
			}
			objPlanarSubGraphEngine.Embed = mblnEmbed;
			objPlanarSubGraphEngine.MaxIter = mlngMaxIter;
			objPlanarSubGraphEngine.Seed = lngRandomSeed;
			objPlanarSubGraphEngine.MaxRunTime = mdblMaxRunTime;

			// Create the mapping from nodes to numbers (in an arbitrary order).
			gmpNodeNumberMap = new GmpNodeMap<int>();
			// Node numbers start at 1, not 0, because the engine indexes nodes from 1.
			int i = 0;
			foreach (GmpNode node in mobjGraph.AllNodes)
			{
				i++;
				gmpNodeNumberMap[node] = i;
			}

			// Transform edges.
			int k;
			int m;

			int lngCount = 0;
			// Sized lngL + 1 because edge indices run from 1 to lngL; slot 0 is never used.
			GmpEdge[] gmpEdgeArray = new GmpEdge[lngL + 1];		// An edge (index) -> edge array.

			foreach (GmpEdge edge in mobjGraph.AllEdges)
			{

				// Only the direction with the smaller SeqId is passed on, so each undirected edge
				// is sent exactly once and lngCount ends at lngL.
				if (edge.SeqId < edge.Reversal.SeqId)
				{
					lngCount++;
					k = gmpNodeNumberMap[edge.Source];
					m = gmpNodeNumberMap[edge.Target];
					objPlanarSubGraphEngine.SetEdge(lngCount, k, m);
					gmpEdgeArray[lngCount] = edge;
				}
			}

			int z;
			int k1;
			int k2;
			int lngEdge;
			GmpEdge gmpEdge;

			// We compute now the planar subgraph.
			objPlanarSubGraphEngine.Run();
			mdblRunTime = objPlanarSubGraphEngine.RunTime;

			// Each rejected edge is added together with its reversal, keeping the pairing promised
			// by NonPlanarEdges.
			for (z = 1; z <= objPlanarSubGraphEngine.PaleCount; z++)
			{
				lngEdge = objPlanarSubGraphEngine.GetPaleEdge(z);
				gmpEdge = gmpEdgeArray[lngEdge];
				mobjNonPlanarEdges.AddLast(gmpEdge);
				mobjNonPlanarEdges.AddLast(gmpEdge.Reversal); 
			}

			// Fill edge adjacency lists now.
			if (mblnEmbed)
			{ 
				i = 0;

				// Create the mapping from edges to numbers (in an arbitrary order).
				GmpEdgeMap<int> gmpEdgeNumberMap = new GmpEdgeMap<int>();

				foreach (GmpNode node in mobjGraph.AllNodes)
				{
					k = gmpNodeNumberMap[node];

					// The engine lists each node's edges in embedding order, so the running number
					// i records the rotation around every node in turn.
					for (k1 = 1; k1 <= objPlanarSubGraphEngine.GetNodeDegree(k); k1++)
					{
						k2 = objPlanarSubGraphEngine.GetAdjEdge(k, k1);

						gmpEdge = gmpEdgeArray[k2];

						// The engine stores undirected edges, so the one it returns may point away
						// from this node; the reversal is used so the number lands on the edge
						// leaving this node.
						if (gmpEdge.Source != node)
						{
							// Stored reversally, flip it!
							gmpEdge = gmpEdge.Reversal;
						}

						i++;
						gmpEdgeNumberMap[gmpEdge] = i;

					}
				}

				// Sorting by these numbers applies the engine's embedding order to the graph's
				// edge lists.
				mobjGraph.SortEdges(new NgDictionaryComparer<GmpEdge, int>(gmpEdgeNumberMap));
			}
		}


		/// <summary>
		/// Transforms the known partial embedding into a full embedding by adding lambda-1 back edges.
		/// </summary>
		private void ReConnectBlock()
		{
			// Initialisation.
			NgPartition<GmpNode> objNodePartition;
			int lngBlockCount;
			GmpNode objSource;
			GmpNode objTarget;
			
			// Union-find over the edges kept in the planar part; lngBlockCount starts at one block
			// per node and drops by one on each merge.
			objNodePartition = new NgPartition<GmpNode>(mobjGraph.AllNodes);
			lngBlockCount = mobjGraph.NodeCount;
			foreach (GmpEdge objEdge in mobjGraph.AllEdges)
			{
				// Testing one direction per pair is enough, since both directions join the same
				// two nodes.
				if (! mobjNonPlanarEdges.Contains(objEdge) && objEdge.SeqId < objEdge.Reversal.SeqId)
				{
					objSource = objNodePartition.FindCanonical(objEdge.Source);
					objTarget = objNodePartition.FindCanonical(objEdge.Target);
					if (objSource != objTarget)
					{
						objNodePartition.UnionBlocks(objSource, objTarget);
						lngBlockCount--;
					}
				}
			}

			if (lngBlockCount == 1)
			{
				// The planar subgraph is connected -> there is no need to reconnect.
				return;
			}

			GmpEdgeList objBridgeEdgeList;
			GmpEdge objEdgeAB;
			GmpEdge objEdgeBA;

			objEdgeAB = mobjNonPlanarEdges.First;
			objBridgeEdgeList = new GmpEdgeList();
			// Walks NonPlanarEdges two entries at a time (edge, then reversal). A rejected edge
			// that joins two different blocks becomes a bridge and is taken back into the
			// subgraph. The loop assumes the original graph is connected; otherwise the removed
			// edges cannot bring the count down to 1 and Succ runs past the end.
			while (lngBlockCount > 1)
			{
				objEdgeBA = mobjNonPlanarEdges.Succ(objEdgeAB);

				GmpNode a = objNodePartition.FindCanonical(objEdgeAB.Source);
				GmpNode b = objNodePartition.FindCanonical(objEdgeAB.Target);

				if (a != b)
				{
					objBridgeEdgeList.AddLast(objEdgeAB);
					objBridgeEdgeList.AddLast(objEdgeBA);
					objNodePartition.UnionBlocks(a, b);
					lngBlockCount--;
				}
				objEdgeAB = mobjNonPlanarEdges.Succ(objEdgeBA);
			}

			// Bridge edges are removed only after the walk, because the walk uses Succ on this
			// list.
			foreach (GmpEdge e in objBridgeEdgeList)
			{
				mobjNonPlanarEdges.Remove(e);
			}

			// Embed all edges in objBridgeEdgeList.
			if (mblnEmbed)
			{
				// Both sets are hidden first so that the largest face found around each node comes
				// only from the planar embedding.
				mobjGraph.HideEdges(mobjNonPlanarEdges);
				mobjGraph.HideEdges(objBridgeEdgeList);

				GmpEdge edgeAB = objBridgeEdgeList.First;
				while (edgeAB != null)
				{
					GmpEdge edgeBA = objBridgeEdgeList.Succ(edgeAB);
					EmbedBridgeEdge(edgeAB, edgeBA);
					edgeAB = objBridgeEdgeList.Succ(edgeBA);
				}

				// Only the edges that stay non-planar are restored here; the bridge edges were
				// restored one at a time in EmbedBridgeEdge.
				mobjGraph.RestoreEdges(mobjNonPlanarEdges);
				GmpEdge mobjEdgeAB = mobjNonPlanarEdges.First;
				while (mobjEdgeAB != null)
				{
					GmpEdge mobjEdgeBA = (GmpEdge)mobjNonPlanarEdges.Succ(mobjEdgeAB);
					// Restoring may not keep the reversal link, so each edge/reversal pair is
					// linked again.
					mobjGraph.SetReversal(mobjEdgeAB, mobjEdgeBA);
					mobjEdgeAB = (GmpEdge)mobjNonPlanarEdges.Succ(mobjEdgeBA);
				}
			}
		}


		/// <summary>
		/// Embeds an edge from node A to node B and an edge from B to A such that they are part of the first and last face
		/// of the two nodes.
		/// </summary>
		private void EmbedBridgeEdge(GmpEdge objEdgeAB, GmpEdge objEdgeBA)
		{
			GmpNode objNodeA = objEdgeAB.Source;
			GmpNode objNodeB = objEdgeBA.Source;

			// Both faces are looked up before either edge is restored, so restoring the A side
			// cannot change the face chosen at B.
			GmpEdge objMaxFaceA = MUtility.MaxFaceOnNode(objNodeA);
			GmpEdge objMaxFaceB = MUtility.MaxFaceOnNode(objNodeB);

			// objEdgeAB goes into node A.
			mobjGraph.RestoreEdge(objEdgeAB);
			// A null face, such as at a node with no visible edges, leaves the restored edge where
			// it was placed.
			if (objMaxFaceA != null)
			{ 
				mobjGraph.MoveEdge2(objEdgeAB, objMaxFaceA, objNodeB, GmpListPos.After);
			}

			// objEdgeBA goes into node B.
			mobjGraph.RestoreEdge(objEdgeBA);
			if (objMaxFaceB != null)
			{
				mobjGraph.MoveEdge2(objEdgeBA, objMaxFaceB, objNodeA, GmpListPos.After);
			}

			mobjGraph.SetReversal(objEdgeAB, objEdgeBA);
		}
	}
}
