using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	public class GdpWeightedMedianHeuristic : IGdpTwoLayerCrossMinModule
	{
		private GdpHierarchy mobjHierarchy;
		private List<NodeRecord> mobjNodeWeightArray;
		private int[] mlngAdjPosArray;

		// Data structure for sorting in Sugiyama algorithm.
		private GmpNodeMap<int> mobjNodePositions;

		public GdpHierarchy Hierarchy
		{
			get
			{
				return mobjHierarchy;
			}
		}

		public GdpWeightedMedianHeuristic(GdpHierarchy Hierarchy)
		{
			mobjHierarchy = Hierarchy;

			// Build up data structure for sorting in sugiyama algorithm.
			mobjNodeWeightArray = NgArray.CreateArrayList<NodeRecord>(mobjHierarchy.MaxLayerNodes + 1, null);
			for(int i = 0; i < mobjHierarchy.MaxLayerNodes; i++ )
			{
				mobjNodeWeightArray[i+1] = new NodeRecord();
			}
			// Holds the neighbour positions of one node. It is reused for every node, starts sized
			// from the largest layer and grows when a node has more neighbours than that.
			mlngAdjPosArray = new int[mobjHierarchy.MaxLayerNodes + 1];

			mobjNodePositions = new GmpNodeMap<int>();
		}

		/// <summary>
		/// One iteration of Sugiyama crossing reduction.
		/// - Computes the coefficients for each node, see NodeRecord.
		/// - Sorts the nodes by their coefficients.
		/// - Layer nodes are physically reordered after their new positions are decided.
		/// (To be called for pairs of layers - see the two layer problem.)
		/// </summary>
		/// <param name="FreeLayer">The layer whose nodes are reordered.</param>
		/// <param name="FixedDir">The direction of the fixed adjacent layer.</param>
		public void DoCommand(GdpLayer FreeLayer, GdpHierarchyDirection FixedDir)
		{	
			GdpLayer objFreeLayer = FreeLayer;
			GdpLayer objFixedLayer = objFreeLayer.AdjLayer(FixedDir);

			// A nodeRecord provided for each node in Layer to store position,
			// weight and any locking information.

			for (int i = 1; i <= objFreeLayer.Length; i++)
			{	// For each node on the free layer do the following:
				// 1 - Get the current node  from the current layer;
				GmpNode objNode = objFreeLayer.Node(i);

				// 2 - Get its adjacent nodes
				INgCursor<GmpEdge> objAdjEdges = objFreeLayer.AdjEdges(objNode, FixedDir);
				int lngPos = 0;
				foreach (GmpEdge edge in objAdjEdges)
				{
					GmpNode adjNode = edge.Opposite(objNode);
					
					// Identify and return the fixed layer's position of each current node's adjacency.
					int lngAdjPos = objFixedLayer.NodePos(adjNode);

					// 3 - For each node record storing the positions into an integer array.
					lngPos++;
					if (lngPos >= mlngAdjPosArray.Length)
					{
						Array.Resize(ref mlngAdjPosArray, mlngAdjPosArray.Length * 2);
					}
					mlngAdjPosArray[lngPos] = lngAdjPos;
				}

				// 4 - From the NodeRecord set, record the weight and positions and lock information of its adjacency. 
				mobjNodeWeightArray[i].Node = objNode;
				// WeightedMedian sorts mlngAdjPosArray in place, so BarycentreValue then sees
				// sorted positions; the mean is the same either way.
				mobjNodeWeightArray[i].Weight1 = WeightedMedian(mlngAdjPosArray, lngPos);
				mobjNodeWeightArray[i].Weight2 = BarycentreValue(mlngAdjPosArray, lngPos);
				mobjNodeWeightArray[i].OldPos = i;
				mobjNodeWeightArray[i].Locked = mobjHierarchy.GetNodeLock(objNode); 
				mobjNodeWeightArray[i].Comparable = lngPos > 0; // There is at least one adjacent node on the fixed layer.

				// Scale the weight between 0 and 1.
				if (mobjNodeWeightArray[i].Locked || ! mobjNodeWeightArray[i].Comparable)
				{
					// If this node is locked or has no connection then
					// it keeps its relative position in the layer.
					mobjNodeWeightArray[i].Weight1 = ((double)i) / ((double) objFreeLayer.Length);
					mobjNodeWeightArray[i].Weight2 = 0;
				}
				else
				{
					// Dividing by the fixed layer's length puts the weights on the same 0..1 scale
					// as the i / Length values given to locked and unconnected nodes.
					mobjNodeWeightArray[i].Weight1 = mobjNodeWeightArray[i].Weight1 / objFixedLayer.Length;
					mobjNodeWeightArray[i].Weight2 = mobjNodeWeightArray[i].Weight2 / objFixedLayer.Length;
				}
			}

			// Sort by the weights stored in the nodeRecord Array.
			NgList.Sort(mobjNodeWeightArray, 1, objFreeLayer.Length, new NgComparer<NodeRecord>());

			// Put the updated positions back in to the Layer ordered sequence.
			for (int j = 1; j <= objFreeLayer.Length; j++)
			{
				GmpNode objNode = mobjNodeWeightArray[j].Node;
				mobjNodePositions[objNode] = j;
			}

			// Apply the new ordering with updated positions.
			objFreeLayer.SetNodePos(mobjNodePositions);
		}


		/// <summary>
		/// Compute the weighted medians according to GKNV.
		/// </summary>
		private double WeightedMedian(int[] lngPos, int lngN)
		{	
			double dblMedian = 0;

			// If Zero adjacent nodes then no median to return.
			if (lngN > 0)
			{
				NgArray.SortArray(lngPos, 1, lngN);
 
				// Use the Median Given:
				int lngLower = lngN / 2; //  uses floor here too (since integer type). Used to find the median.
				int lngUpper = lngLower + 1;

				// Odd count: position 3 of [1,4,7] gives the middle value 4, since lngUpper = n/2
				// + 1.
				if (lngN % 2 == 0)
				{	
					if (lngN == 2)
					{	// Two adjacent nodes.
						// Returns the value equidistant between the two adjacent nodes.
						dblMedian = 0.5*(lngPos[1] + lngPos[2]);
					}
					else
					{	// Computation of Weighted Mean.
						// For even counts above two, the two middle values are weighted toward the
						// side whose outer values lie closer together. Example: [1,2,6,10] gives
						// left distance 1 and right distance 4, so the median is 0.8*2 + 0.2*6 =
						// 2.8.
						int lngLeftDistance = lngPos[lngLower] - lngPos[1];
						int lngRightDistance = lngPos[lngN] - lngPos[lngUpper];
						// If both distances are zero, dblSum is 0 and the two middle values are weighted equally.
						double dblSum = lngLeftDistance + lngRightDistance;
						double dblLeftWeight = dblSum == 0 ? 0.5 : lngRightDistance / dblSum;
						double dblRightWeight = dblSum == 0 ? 0.5 : lngLeftDistance / dblSum;
						dblMedian = (dblLeftWeight * lngPos[lngLower]) + (dblRightWeight * lngPos[lngUpper]);
					}
				}
				else
				{	
					dblMedian = lngPos[lngUpper];
				}
			}
			return dblMedian;
		}


		/// <summary>
		/// Compute the Barycentre according to GKNV.
		///  Calculates the average weight.
		/// </summary>
		private double BarycentreValue(int[] lngPos, int lngN)
		{
			double dblBarycentre = 0;
			if (lngN > 0)
			{
				for (int i = 1; i <= lngN; i++)
				{
					dblBarycentre = dblBarycentre + lngPos[i];
				}
				dblBarycentre = dblBarycentre / lngN;
			}
			return dblBarycentre;
		}

		private class NodeRecord : IComparable<NodeRecord>
		{
			public GmpNode Node;
			public double Weight1;
			public double Weight2;
			public int OldPos;
			public bool Locked;
			public bool Comparable;

			/// <summary>
			/// .NET compliant member function to compare objects in the asceding order.
			/// -1 means this record is smaller than the one given by the other record (parameter).
			/// </summary>
			/// <param name="other">The record to compare with.</param>
			/// <returns>-1, 0 or 1.</returns>
			public int CompareTo(NodeRecord other)
			{
				if (this.Weight1 < other.Weight1)
				{	
					return -1;
				}
				else if (this.Weight1 > other.Weight1)
				{	
					return 1;
				}
				else if (this.Weight2 < other.Weight2)
				{	
					return -1;
				}
				else if (this.Weight2 > other.Weight2)
				{	
					return 1;
				}
				else if (this.OldPos < other.OldPos)
				{	
					return -1;
				}
				else if (this.OldPos > other.OldPos)
				{	
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
	}
}
