using System;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// GDLayer implements a hierarchy layer.  The class provides methods to update the positions of
	/// the nodes and methods for adjacent layer traversal.
	/// </summary>
	public class GdpLayer
	{
		/// <summary>
		/// The hierarchy instance to which the layer belongs to.
		/// </summary>
		private GdpHierarchy mobjHierarchy;

		/// <summary>
		/// The rank (layer number) of the layer.
		/// </summary>
		private int mlngRank;

		/// <summary>
		/// The number of nodes in the layer.
		/// </summary>
		private int mlngLength;

		/// <summary>
		/// The array of nodes in the layer.
		/// </summary>
		private GmpNode[] mobjNodeArray;

		/// <summary>
		/// The mapping of node-position for each node in the layer.
		/// </summary>
		private GmpNodeMap<int> mobjNodePositions;

		/// <summary>
		/// Constructor required for GDLayer objects.
		/// </summary>
		public GdpLayer(GdpHierarchy objHierarchy, GmpNodeList objLayerNodes, int lngLayerRank)
		{
			mobjHierarchy = objHierarchy;
			mlngRank = lngLayerRank;
			mlngLength = objLayerNodes.Count;
			// Slot 0 is unused so that positions are 1-based, matching NodePos and the loops of
			// the hierarchy.
			mobjNodeArray = new GmpNode[mlngLength + 1];
			mobjNodePositions = new GmpNodeMap<int>();

			int pos=0;

			foreach(GmpNode node in objLayerNodes)
			{
				pos++;
				mobjNodeArray[pos] = node;
				mobjNodePositions[node] = pos;
			}
		}

		/// <summary>
		/// Accessor for hierarchy property.
		/// </summary>
		public GdpHierarchy Hierarchy
		{
			get { return mobjHierarchy; }
		}

		/// <summary>
		/// Accessor for rank property
		/// </summary>
		public int Rank
		{
			get { return mlngRank; }
		}

		/// <summary>
		/// Accessor for length property.
		/// </summary>
		public int Length
		{
			get { return mlngLength; }
		}
		
		/// <summary>
		/// Method that returns the node at a specified position across 
		/// the layer. 
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public GmpNode Node(int i)
		{
			return mobjNodeArray[i];
		}

		/// <summary>
		/// Method that returns the node position (across 
		/// the layer) of the given node.
		/// </summary>
		/// <param name="Node"></param>
		/// <returns></returns>
		public int NodePos(GmpNode Node)
		{
			return mobjNodePositions[Node];
		}

		/// <summary>
		/// Method that returns the adjacent edges of a given node with 
		/// respect to a given direction.  This method helps in 
		/// implementing methods that traverse adjacent layers to
		/// update the positions of the nodes in the current layer
		/// using adjacency matrices etc.  
		/// 
		/// Note that directionof traversal is not the same as direction 
		/// of edge because "AdjDir" corresponds to Upward/Downward 
		/// depending on the layer-order.  This is but a constraint for 
		/// techniques like Transpose (see (Mutzel and Jungher, 1997)
		/// and other traversal techniques.
		/// 
		/// </summary>
		/// <param name="Node"></param>
		/// <param name="AdjDir"></param>
		/// <returns></returns>
		public INgCursor<GmpEdge> AdjEdges(GmpNode Node, GdpHierarchyDirection AdjDir)
		{
			if (AdjDir == GdpHierarchyDirection.Upward)
			{

				// Upward means the layer with the next higher rank, and chains always run from the
				// lower rank to the higher one, so upward neighbours are reached through
				// out-edges.
				return Node.OutEdges;
			}
			else
			{

				return Node.InEdges;
			}
		}

		/// <summary>
		/// Method that returns the adjacent layer of the current layer
		/// depending on the given direction (see AdjEdges method).
		/// </summary>
		/// <param name="AdjDir"></param>
		/// <returns></returns>
		public GdpLayer AdjLayer(GdpHierarchyDirection AdjDir)
		{
			if (AdjDir == GdpHierarchyDirection.Upward)
			{
				return mobjHierarchy.Layer(mlngRank + 1);
			}
			else
			{
				return mobjHierarchy.Layer(mlngRank - 1);
			}
		}

		/// <summary>
		/// Method to set the node positions of all the nodes across the
		/// layer (redefined below).
		/// </summary>
		/// <param name="NodePositions"></param>
		public void SetNodePos(GmpNodeMap<int> NodePositions)
		{
			for(int pos=1; pos <= mlngLength; pos++)
			{
				GmpNode node = mobjNodeArray[pos];
				int newPos = NodePositions[node];
				mobjNodePositions[node] = newPos;
			}

			// The array is rebuilt from the map once every new position is known. Writing the
			// array during the first loop could overwrite a node that has not yet been read.
			foreach(KeyValuePair<GmpNode,int> keyVal in mobjNodePositions)
			{
				GmpNode objNode = keyVal.Key;
				int pos = keyVal.Value;
				mobjNodeArray[pos] = objNode;
			}
		}

		/// <summary>
		/// Method that sets the node array and node position for all
		/// the nodes in a layer.
		/// </summary>
		/// <param name="NodeSequence"></param>
		public void SetNodePos(GmpNode[] NodeSequence)
		{
			for(int pos = 1; pos <= mlngLength; pos++)
			{
				// The input sequence is 0-based and must hold at least Length nodes. The layer
				// stays 1-based.
				GmpNode node = NodeSequence[pos - 1];
				mobjNodeArray[pos] = node;
				mobjNodePositions[node] = pos;
			}
		}

		/// <summary>
		/// Method that swaps (i.e. updates) the cross-index array for two
		/// given node positions.
		/// </summary>
		/// <param name="Pos1"></param>
		/// <param name="Pos2"></param>
		public void SwapNodes(int Pos1, int Pos2)
		{
			GmpNode node1 = mobjNodeArray[Pos1];
			GmpNode node2 = mobjNodeArray[Pos2];
			
			mobjNodeArray[Pos1] = node2;
			mobjNodePositions[node2] = Pos1;
			mobjNodeArray[Pos2] = node1;
			mobjNodePositions[node1] = Pos2;
		}

		/// <summary>
		/// Method that shuffles the layer using user-supplied
		/// random number generator.
		/// </summary>
		/// <param name="RandomGenerator"></param>
		public void Shuffle(Random RandomGenerator)
		{
			// This is a Fisher-Yates shuffle over positions 1..Length. Next(1, i + 1) picks a
			// position in 1..i inclusive, and both moved nodes get their positions updated. A
			// layer with fewer than 2 nodes is left as it is.
			for (int i = mlngLength; i >= 2; i--)	{
				int pos = RandomGenerator.Next(1, i+1);
				GmpNode node = mobjNodeArray[pos];
				mobjNodeArray[pos] = mobjNodeArray[i];
				mobjNodePositions[mobjNodeArray[pos]] = pos;
				mobjNodeArray[i] = node;
				mobjNodePositions[node] = i;
			}
		}
	}
}
