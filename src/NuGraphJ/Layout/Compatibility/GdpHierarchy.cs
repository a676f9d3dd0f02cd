using System;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Collections;
using System.IO;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// GDHierarchy encapsulates a graph's hierarchical structure, i.e. the
	/// partitioning of its nodes into layers.  It also serves as interface to
	/// "external" crossing minimization methods, each defined within its own class.
	/// </summary>
	public class GdpHierarchy
	{
		//===================================================================//
		#region Instance variables

		/// <summary>
		/// The original graph whose nodes are partitioned into layers.
		/// </summary>
		private GmpGraph mobjGraph;

		/// <summary>
		/// The copy of the original graph that holds the layered (dummified)
		/// nodes and edges.
		/// </summary>
		private GdpGraphCopy mobjGraphCopy;

		/// <summary>
		/// Node rank array which associates a node to its associated rank (the
		/// layer number).
		/// </summary>
		private GmpNodeArray<int> mlngNodeRankArray;

		/// <summary>
		/// Node lock array which associates a node to its association with a
		/// locked flag.
		/// </summary>
		private GmpNodeArray<bool> mblnNodeLockArray;

		/// <summary>
		/// Maximum rank or layer number.
		/// </summary>
		private int mlngMaxRank;

		/// <summary>
		/// The array of layers in the hierarchy.
		/// </summary>
		private GdpLayer[] mobjLayerArray;

		/// <summary>
		/// The maximum number of nodes in any layers.
		/// </summary>
		private int mlngMaxLayerNodes;
		
		/// <summary>
		/// The maximum number of edges in any layers.
		/// </summary>
		private int mlngMaxLayerEdges;

		/// <summary>
		/// The crossing counter associated with the current hierarchy.
		/// </summary>
		private GdpCrossingCounter mobjCrossingCounter;
		#endregion

		//===================================================================//
		#region Public members
		/// <summary>Constructor for class GdHierarchy.</summary>
		/// <param name="GraphCopy"></param>
		/// <param name="NodeRanks"></param>
		public GdpHierarchy(GdpGraphCopy GraphCopy, GmpNodeMap<int> NodeRanks)
		{

			mobjGraph = GraphCopy.OriginalGraph;
			mobjGraphCopy = GraphCopy;
			BuildHierarchyLayers(NodeRanks);
			mobjCrossingCounter = new GdpCrossingCounter(this);
		}

		/// <summary>Accessor for GraphCopy property.</summary>
		public GdpGraphCopy GraphCopy
		{
			get { return mobjGraphCopy; }
		}

		/// <summary>Accessor for MaxLayerNodes property.</summary>
		public int MaxLayerNodes
		{
			get { return mlngMaxLayerNodes; }
		}

		/// <summary>Accessor for MaxLayerEdges property.</summary>
		public int MaxLayerEdges
		{
			get { return mlngMaxLayerEdges; }
		}

		/// <summary>Accessor for MaxRank property.</summary>
		public int MaxRank
		{
			get { return mlngMaxRank; }
		}

		/// <summary>
		/// Method to accept a rank input and returns the associated layer (using
		/// node rank array as cross-index).
		/// </summary>
		/// <param name="Rank"></param>
		/// <returns></returns>
		public GdpLayer Layer(int Rank)
		{
			// Layers are numbered from 1 to MaxRank and slot 0 is unused. Any rank outside that
			// range, including the neighbour of the first or last layer, gives null.
			if ((Rank >= 1) && (Rank <= mlngMaxRank))
			{
				return mobjLayerArray[Rank];
			}

			return null;
		}

		/// <summary>
		/// Method to accept a node input and returns the associated layer
		/// (using node rank array as cross-index)
		/// </summary>
		/// <param name="Node"></param>
		/// <returns></returns>
		public GdpLayer NodeLayer(GmpNode Node)
		{
			return Layer(NodeRank(Node));
		}

		/// <summary>
		/// Method to accept a node input and returns the associated layer
		/// rank (using node rank array as cross-index).
		/// </summary>
		/// <param name="Node"></param>
		/// <returns></returns>
		public int NodeRank(GmpNode Node)
		{
			return mlngNodeRankArray[Node];
		}

		/// <summary>
		/// Method to accept a node input and returns the associated position
		/// (using node rank array as cross-index)
		/// </summary>
		/// <param name="Node"></param>
		/// <returns></returns>
		public int NodePos(GmpNode Node)
		{
			// The node must belong to the copy graph and have a rank from 1 to MaxRank. Otherwise
			// NodeLayer returns null and this call throws.
			return NodeLayer(Node).NodePos(Node);
		}

		/// <summary>
		/// Method to get instantaneous lock state of the node.
		/// </summary>
		/// <param name="Node"></param>
		/// <returns></returns>
		public bool GetNodeLock(GmpNode Node)
		{
			return mblnNodeLockArray[Node];
		}

		/// <summary>
		/// Method that sets lock on the given node.
		/// </summary>
		/// <param name="Node"></param>
		/// <param name="value"></param>
		public void SetNodeLock(GmpNode Node, bool value)
		{
			mblnNodeLockArray[Node] = value;
		}

		/// <summary>
		/// Method that calculates the total number of crossings in the hierarchy.
		/// </summary>
		/// <returns></returns>
		public int CrossCount()
		{
			return mobjCrossingCounter.CrossCount();
		}

		/// <summary>
		/// Method that calculates the number of crossings in the graph copy
		/// between a given layer and its neighbour.
		/// </summary>
		/// <param name="Layer"></param>
		/// <param name="AdjDir"></param>
		/// <returns></returns>
		public int CrossCount2(GdpLayer Layer, GdpHierarchyDirection AdjDir)
		{
			return mobjCrossingCounter.CrossCount2(Layer, AdjDir);
		}

		/// <summary>
		/// Method that computes the cross-count variation between two layers given
		/// the difference in node position.
		/// </summary>
		/// <param name="Layer"></param>
		/// <param name="Pos"></param>
		/// <param name="AdjDir"></param>
		/// <returns></returns>
		public int CrossDelta2(GdpLayer Layer, int Pos, GdpHierarchyDirection AdjDir)
		{
			return mobjCrossingCounter.CrossDelta2(Layer, Pos, AdjDir);
		}

		/// <summary>
		/// Method that determines the number of crossings in the graph copy
		/// due to a given layer.
		/// </summary>
		/// <param name="Layer"></param>
		/// <returns></returns>
		public int CrossCount3(GdpLayer Layer)
		{
			return mobjCrossingCounter.CrossCount3(Layer);
		}

		/// <summary>
		/// Method that computes the cross-count variation due to any given node-
		/// movement performed on a given layer.
		/// </summary>
		/// <param name="Layer"></param>
		/// <param name="Pos"></param>
		/// <returns></returns>
		public int CrossDelta3(GdpLayer Layer, int Pos)
		{
			return mobjCrossingCounter.CrossDelta3(Layer, Pos);
		}

		/// <summary>
		/// Method that records the current node-positions of all the nodes in
		/// all layers in the hierarchy.
		/// </summary>
		/// <param name="OldNodePos"></param>
		public void StoreNodePos(ref GmpNodeMap<int> OldNodePos)
		{
			if (OldNodePos == null)
			{
				OldNodePos = new GmpNodeMap<int>();
			}

			for(int i = 1; i <= mlngMaxRank; i++)
			{
				GdpLayer layer = mobjLayerArray[i];

				for(int j = 1; j <= layer.Length; j++)
				{
					GmpNode node = layer.Node(j);
					OldNodePos[node] = j;
				}
			}
		}

		/// <summary>
		/// Method that restores the node-positions of all the nodes in all
		/// layers in the hierarchy from an array of node-positions.
		/// </summary>
		/// <param name="NewNodePos"></param>
		public void RestoreNodePos(GmpNodeMap<int> NewNodePos)
		{
			for(int i = 1; i <= mlngMaxRank; i++)
			{
				GdpLayer layer = mobjLayerArray[i];
				// Every node of every layer must have an entry in NewNodePos that forms a
				// permutation of 1..Length for its layer. Otherwise the layer's array is left
				// inconsistent.
				layer.SetNodePos(NewNodePos);
			}
		}

		/// <summary>
		/// Method to randomly rearrange the positions of the nodes around a layer
		/// in the hierarchy using user-supplied randdom number generator.
		/// </summary>
		/// <param name="RandomGenerator"></param>
		public void Shuffle(Random RandomGenerator)
		{
			for(int i = 1; i <= mlngMaxRank; i++)
			{
				GdpLayer layer = mobjLayerArray[i];
				layer.Shuffle(RandomGenerator);
			}
		}

		#endregion

		//===================================================================//
		#region Private members

		/// <summary>
		/// Method that assigns nodes to appropriate layers by dummification.
		/// </summary>
		/// <param name="objNodeRanks"></param>
		private void BuildHierarchyLayers(GmpNodeMap<int> objNodeRanks)
		{
			//===============DETERMINE DUMMY-NODE COUNT====================//
			mlngMaxRank = 0;
			// The first pass only counts dummy nodes and finds the top rank, so the node arrays
			// can be sized before any node is created. An edge spanning ranks 2 to 5 needs 5 - 2 -
			// 1 = 2 dummies.
			int lngDummyCount = 0;

			foreach(GmpEdge edge in mobjGraph.AllEdges)
			{
				// Only edges present in the copy take part. Other edges add neither dummies nor
				// rank.
				if(mobjGraphCopy.ContainsEdge(edge))
				{
					GmpNode sourceNode = edge.Source;
					int sourceRank = objNodeRanks[sourceNode];
					GmpNode targetNode = edge.Target;
					int targetRank = objNodeRanks[targetNode];

					if(sourceRank < targetRank)
					{
						lngDummyCount = lngDummyCount + (targetRank - sourceRank - 1);
						mlngMaxRank = targetRank > mlngMaxRank? targetRank : mlngMaxRank;
					}
					else if(sourceRank > targetRank)
					{
						lngDummyCount = lngDummyCount + (sourceRank - targetRank - 1);
						mlngMaxRank = sourceRank > mlngMaxRank? sourceRank : mlngMaxRank;
					}
					else 
					{
						mlngMaxRank = sourceRank > mlngMaxRank? sourceRank : mlngMaxRank;
					}
				}

			}//=============DETERMINE DUMMY-NODE COUNT COMPLETED==============//



			//==============DUMMIFY THE GMP GRAPH===========================//
			int lngSize = mobjGraphCopy.CopyGraph.NodeIndex + lngDummyCount;
			// The arrays are sized to the copy's current node index plus every dummy that will be
			// added, so split nodes created later still fit.
			mlngNodeRankArray = new GmpNodeArray<int>(mobjGraphCopy.CopyGraph, 0, lngSize);
			mblnNodeLockArray = new GmpNodeArray<bool>(mobjGraphCopy.CopyGraph, false, lngSize);

			foreach(GmpNode node in mobjGraph.AllNodes)
			{
				int nodeRank = objNodeRanks[node];
				mlngMaxRank = nodeRank > mlngMaxRank? nodeRank : mlngMaxRank;
			}

			GmpNodeList[] layersList = new GmpNodeList[mlngMaxRank+1];

			// Slot 0 is left null, so a node ranked 0 or above MaxRank would throw at AddLast.
			// Ranks are expected to run from 1 to MaxRank. MaxRank also covers the rank of every
			// node, so isolated nodes fit as well.
			for(int i = 1; i < mlngMaxRank + 1; i++)
			{
				layersList[i]= new GmpNodeList();
			}

			foreach(GmpNode node in mobjGraph.AllNodes)
			{
				int rank = objNodeRanks[node];

				GmpNode newCopiedNode = mobjGraphCopy.CopyNode(node);
				mlngNodeRankArray[newCopiedNode] = rank;
				layersList[rank].AddLast(newCopiedNode);
			}


			foreach(GmpEdge edge in mobjGraph.AllEdges)
			{
				if(mobjGraphCopy.ContainsEdge(edge))
				{
					GmpNode sourceNode = edge.Source;
					int sourceRank = objNodeRanks[sourceNode];
					GmpNode targetNode = edge.Target;
					int targetRank = objNodeRanks[targetNode];

					int startRank = sourceRank + 1;
					int endRank = targetRank - 1;

					// Edges pointing up or sideways are reversed in the copy so every chain runs
					// from the lower rank to the higher rank. An edge with equal ranks gets no
					// dummies, because startRank is then greater than endRank.
					if(sourceRank >= targetRank)
					{
						mobjGraphCopy.ReverseEdge(edge);
						startRank = targetRank + 1;
						endRank = sourceRank - 1;
					}

					// Each split returns the lower segment's successor, whose source is the new
					// dummy. A chain from rank 2 to rank 5 gains dummies at ranks 3 and 4, in that
					// order.
					GmpEdge tempCopiedEdge = mobjGraphCopy.CopyChain(edge).First;

					for(int i = startRank; i <= endRank; i++)
					{
						tempCopiedEdge = mobjGraphCopy.SplitEdge(tempCopiedEdge);
						GmpNode splitSource = tempCopiedEdge.Source;
						mlngNodeRankArray[splitSource] = i;
						layersList[i].AddLast(splitSource);
					}
				}
			}
			//================DUMMIFICATION DONE===========================//

			mobjLayerArray = new GdpLayer[mlngMaxRank+1];

			for(int rank = 1; rank <= mlngMaxRank; rank++)
			{
				mobjLayerArray[rank] = new GdpLayer(this, layersList[rank], rank);			
			}

			// This runs after the layers exist because it reads the nodes and out-degrees of each
			// layer, including dummies.
			SetMaxDimensions();
		}

		/// <summary>
		/// Method that finds out the maximum number of nodes and edges in the tallest
		/// layers.
		/// </summary>
		private void SetMaxDimensions()
		{
			mlngMaxLayerNodes = 0;
			mlngMaxLayerEdges = 0;

			for(int level = 1; level <= mlngMaxRank; level++)
			{
				GdpLayer currentLayer = mobjLayerArray[level];

				int layerSize = currentLayer.Length;
				if(layerSize > mlngMaxLayerNodes)
				{
					mlngMaxLayerNodes = layerSize;
				}

				int calcLayerEdgeSize = 0;

				for(int pos = 1; pos <= layerSize; pos++)
				{
					GmpNode node = currentLayer.Node(pos);
					// Only out-degrees are summed, so each edge is counted once, in the layer its
					// source is in.
					calcLayerEdgeSize = calcLayerEdgeSize + node.OutDegree;
				}

				if(calcLayerEdgeSize > mlngMaxLayerEdges)
				{
					mlngMaxLayerEdges = calcLayerEdgeSize;
				}
			}
		}

		#endregion

		//===================================================================//

		#region Direction Methods

		/// <summary>Method that finds the opposite direction.</summary>
		/// <param name="Direction"></param>
		/// <returns></returns>
		public GdpHierarchyDirection OppositeDirection(GdpHierarchyDirection Direction)
		{
			if (Direction == GdpHierarchyDirection.Upward)
			{
				return GdpHierarchyDirection.Downward;
			}
			else
			{
				return GdpHierarchyDirection.Upward;
			}
		}

		#endregion

		//===================================================================//	
		#region ForDebugging
		public void Debug(string filePath)
		{
			// The file is opened in append mode, so repeated dumps pile up in one file.
			using(StreamWriter sw=new StreamWriter(filePath,true))
			{
				foreach(GmpNode node in mblnNodeLockArray.Keys)
				{
					bool lck = mblnNodeLockArray[node];
					sw.WriteLine(node + "   " + lck);
				}

				sw.WriteLine("AllNodes:");

				foreach(GmpNode node in GraphCopy.CopyGraph.AllNodes)
				{
					sw.WriteLine(node);
				}
			}
		}
		#endregion
	}
}
