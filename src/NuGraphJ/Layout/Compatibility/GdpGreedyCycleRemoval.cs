using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using System.IO;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// The Greedy Cycle Removal (GCR) algorithm by Eades, Lin and Smyth (1993).
	/// Every vertex is kept in a bucket. Vertices that are sinks are placed in
	/// a partition called sinks. Vertices that are sources are placed in a
	/// partition called sources. The remaining vertices are placed in an array
	/// of buckets indexed by the difference of their out-degree and in-degree,
	/// offset by n, the number of vertices in the graph.
	/// Vertices are then removed one by one until none is left: all sinks are
	/// removed first and numbered from the end, then all sources are removed and
	/// numbered from the start. When neither sinks nor sources are left, the
	/// vertex with the largest out-in degree difference (smallest in-degree in
	/// the event of a tie) is removed and numbered from the start. Each removal
	/// updates the buckets of its neighbours, so that vertices which become
	/// sinks or sources are moved to those partitions.
	/// Edges that go against the resulting numbering form the feedback set,
	/// i.e. the set of edges that should be reversed to make the graph acyclic.
	/// </summary>
	public class GdpGreedyCycleRemoval
	{
		// See (Gansner et. al., 1993;
		// Li, 1993) for more details.

		/// <summary>
		/// The graph whose feedback edges are being found.
		/// </summary>
		private GmpGraph mobjGraph;

		/// <summary>
		/// The list of edges whose reversal will make the graph free
		/// of directed cycles.
		/// </summary>
		private GmpEdgeList mobjFeedBackEdges;

		/// <summary>
		/// The list of in-coming edges of each node in the graph.
		/// </summary>
		private GmpNodeArray<GmpEdgeList> mobjInEdges;

		/// <summary>
		/// The list of out-going edges of each node in the graph.
		/// </summary>
		private GmpNodeArray<GmpEdgeList> mobjOutEdges;

		/// <summary>
		/// The top bucket that has non-empty bucket-list.
		/// </summary>
		private int mlngTopBucket;

		/// <summary>
		/// The array-index of the bucket whose out-in degree difference is zero.
		/// </summary>
		private int mlngZeroBucket;

		/// <summary>
		/// The total number of buckets that are used to group sequences based on their out-in degree.
		/// </summary>
		private int mlngMaxBuckets;

		/// <summary>
		/// The bucket in which each node of the graph is currently held.
		/// </summary>
		private GmpNodeArray<GmpNodeList> mobjNodeBucket;

		/// <summary>
		/// The array of bucket-lists; each indexed element of which corresponds to
		/// the out-in-degree difference of the associated nodes.
		/// </summary>
		private GmpNodeList[] mobjBucketArray;

		/// <summary>
		/// The bucket of nodes that have no out-going edges.
		/// </summary>
		private GmpNodeList mobjSinkBucket;

		/// <summary>
		/// The bucket of nodes that have out-going but no in-coming edges.
		/// </summary>
		private GmpNodeList mobjSourceBucket;

		/// <summary>
		/// The count which represents the total number of active nodes in the graph.
		/// </summary>
		private int mlngActiveNodeCount;

		/// <summary>
		/// Node-sequence number calculated by the GCR algorithm.
		/// </summary>
		private GmpNodeArray<int> mlngNodeNum;

		/// <summary>
		/// True if the workspace for the algorithm is ready to go, and False if it
		///  is not.
		/// </summary>
		private bool mblnWorkspaceAllocated;

		/// <summary>
		/// Gets the graph whose feedback-edges are being found.
		/// </summary>
		public GmpGraph Graph
		{
			get { return mobjGraph; }
		}

		/// <summary>
		/// Gets the list of feedback edges found by the GCR algorithm.
		/// </summary>
		public GmpEdgeList FeedBackEdges
		{
			get { return mobjFeedBackEdges; }
		}


		public GdpGreedyCycleRemoval()
		{
			mobjGraph = null;
			mobjFeedBackEdges = null;
			mblnWorkspaceAllocated = false;
		}

		//----------------------------------------------------------------------------
		/// <summary> Performs the Greedy Cycle Removal of an objInput Graph. 
		/// This does not alter the input graph but returns a new EdgeList having
		/// edges that need to be removed to make the graph acyclic.
		///</summary>
		//----------------------------------------------------------------------------
		public GmpEdgeList DoCycleRemoval(GmpGraph Graph)
		{
			mobjGraph = Graph;
			mobjFeedBackEdges = FindFeedBackSet();
			return mobjFeedBackEdges;
		}

		//-----------------------------------------------------------------------
		// Remove all nodes from their buckets till all are deleted and assign
		// sequence numbers to them in the order of removal (sinks from the end,
		// all others from the start).
		// The edges that go against the order will be the back-edges.  
		// Complexity: O(|V|+|E|)
		//-----------------------------------------------------------------------
		private GmpEdgeList FindFeedBackSet()
		{
			this.InitialiseWorkspace();

			// Sequence numbers run from 1 to NodeCount. seqA counts up from 0 and seqB counts down
			// from NodeCount + 1, so with 5 nodes sources take 1, 2, ... and sinks take 5, 4, ...,
			// and the two ranges never overlap.
			int seqArraySize = mobjGraph.NodeCount + 1;

			int seqA = 0;							// auto-increment counter
			int seqB = seqArraySize;				// auto-decrement counter

			while (mlngActiveNodeCount > 0)
			{
				// Sinks are drained before sources on every pass. Removing a node can turn its
				// neighbours into sinks or sources, so both loops read the bucket's First again
				// instead of iterating over a snapshot.
				while (mobjSinkBucket.Count > 0)
				{
					// Remove all the sequences from this bucket and place
					// them in their respective position in the diagram.
					GmpNode node = mobjSinkBucket.First;
					// DeActivateNode takes the node out of mobjSinkBucket. Without that the loop
					// would never end.
					this.DeActivateNode(node);
					seqB--;
					mlngNodeNum[node] = seqB;
				}

				while (mobjSourceBucket.Count > 0)
				{
					// Remove all the sequences from this bucket and place
					// them in their respective position in the diagram.
					GmpNode node = mobjSourceBucket.First;
					this.DeActivateNode(node);
					seqA++;
					mlngNodeNum[node] = seqA;

				}

				// Select a vertex with the largest out-in degree.  Ties are
				// broken by the smallest in-degree.
				if (mlngActiveNodeCount <= 0)
				{
					break;
				}


				GmpNode node2 = this.SelectNodeFromBucket();
				this.DeActivateNode(node2);
				seqA++;
				mlngNodeNum[node2] = seqA;
			}  // End while-loop

			// Every node ends with a distinct number. An edge is feedback when its source is
			// numbered after its target. Self-loops are never added, because both ends share one
			// number.
			GmpEdgeList fEdges = new GmpEdgeList();

			foreach(GmpEdge edge in mobjGraph.AllEdges)
			{
				// With Source = 4 and Target = 2 the edge points backwards in the order and is
				// added. With 2 and 4 it is kept.
				if(mlngNodeNum[edge.Source] > mlngNodeNum[edge.Target])
				{
					fEdges.AddLast(edge);
				}
			}

			// Only the feedback list outlives the call. The per-run buckets and edge copies are
			// dropped.
			ReleaseWorkspace();
	
			return fEdges;
		}

		//------------------------------------------------------------------
		// Allocate memory required by the algorithm to function.
		// Complexity: O(|V|)
		//------------------------------------------------------------------
		private void InitialiseWorkspace()
		{
			int seqArraySize = mobjGraph.NodeCount + 1;
			// Degree differences range from -(n-1) to n-1, with n = NodeCount. Offsetting by n
			// gives indices 1 to 2n-1, so 2n slots cover every bucket. With n = 3, a difference of
			// -2 maps to index 1 and +2 maps to index 5.
			mlngMaxBuckets = 2 * (seqArraySize - 1);             // -1 => old nodecount;

			mlngZeroBucket = seqArraySize - 1;					// bucket position corresponding to outdegree-indegree ==0
			// Starting at 0 lets InsertNodeInBucket raise it to the highest bucket used.
			// SelectNodeFromBucket lowers it as buckets empty.
			mlngTopBucket = 0;                                   // inialised to bucket where outdegree-indegree == (-ve) 
											// this is corrected on selectNodeBucket everytime;

			//Allocate the bucketArray of size (2*seqArraySize).
			mobjBucketArray = new GmpNodeList[mlngMaxBuckets];
			
			//Map each node to the bucket that holds it.
			mobjNodeBucket = new GmpNodeArray<GmpNodeList>(mobjGraph, null);

			// Every node of the graph is active at the start.
			mlngActiveNodeCount = seqArraySize - 1;         // Number of active sequences that can be selected

			mobjSinkBucket = new GmpNodeList();
			mobjSourceBucket = new GmpNodeList();

			//	Allocate arrays for indegree and outdegree lists.
			mobjInEdges = new GmpNodeArray<GmpEdgeList>(mobjGraph, null);
			mobjOutEdges = new GmpNodeArray<GmpEdgeList>(mobjGraph, null);

		    mlngNodeNum = new GmpNodeArray<int>(mobjGraph, 0);

			//Add the nodes of G to the bucketArray structure.
			//Note that the decision to place v in a bucket is based on the the out-degree
			//to in-degree of vertex v.  
			foreach (GmpNode node in mobjGraph.AllNodes)
			{
				// Edge lists are copied per node so that removals during deactivation shrink only
				// these working degrees, never the graph's own lists.
				mobjInEdges[node] = new GmpEdgeList(node.InEdges);
				mobjOutEdges[node] = new GmpEdgeList(node.OutEdges);

				InsertNodeInBucket(node);
				// Zero marks a node as not yet numbered. Every node is numbered before the loop in
				// FindFeedBackSet ends.
				mlngNodeNum[node] = 0;
			}

			mblnWorkspaceAllocated = true;
		}

		//-------------------------------------------------------------------------
		private void ReleaseWorkspace()
		{
			//	Reinitialise instance variables used in processing.
			if (mblnWorkspaceAllocated)
			{
				mobjSinkBucket = null;
				mobjSourceBucket = null;
				mobjBucketArray = null;
				mobjNodeBucket = null;
				mobjInEdges = null;
				mobjOutEdges = null;
				mlngNodeNum = null;
				mblnWorkspaceAllocated = false;
			}
		}

		//-------------------------------------------------------------------------
		// Handles technical details about where and when the given vertex
		// v should be placed in the bucket array.  
		// v should never be in a bucket when this method is called.
		//-------------------------------------------------------------------------
		private void InsertNodeInBucket(GmpNode objNode)
		{
			int indegree = mobjInEdges[objNode].Count;
			int outdegree = mobjOutEdges[objNode].Count;

			// An isolated node goes to the sinks, so it is numbered from the end, the same as any
			// other sink.
			if ((indegree == 0) & (outdegree == 0))		// Isolated Node
			{
				mobjSinkBucket.AddLast(objNode);
				mobjNodeBucket[objNode] = mobjSinkBucket;
			}
			else if (outdegree == 0)					// Sink Node
			{
				mobjSinkBucket.AddLast(objNode);
				mobjNodeBucket[objNode] = mobjSinkBucket;
			}
			else if (indegree == 0)						// Source Node
			{
				mobjSourceBucket.AddLast(objNode);
				mobjNodeBucket[objNode] = mobjSourceBucket;
			}
			else										// Phase-2 bucket selection.
			{
				// outdegree - indegree is in -(n-1)..n-1 and mlngZeroBucket is n, so the index
				// stays inside mobjBucketArray.
				int newBucketValue = outdegree - indegree + mlngZeroBucket;
				GmpNodeList currentBucket = mobjBucketArray[newBucketValue];

				// Buckets are created only when first used, so empty degree differences cost no
				// list.
				if(currentBucket == null)
				{
					currentBucket = new GmpNodeList();
					mobjBucketArray[newBucketValue] = currentBucket;
				}

				currentBucket.AddLast(objNode);
				mobjNodeBucket[objNode] = currentBucket; 


				// mlngTopBucket only grows here. It may point at a bucket that has since emptied,
				// and SelectNodeFromBucket skips such buckets on its way down.
				if (newBucketValue > mlngTopBucket)
				{
					mlngTopBucket = newBucketValue;
				}
			}
		}

		//------------------------------------------------------------------
		// Removes a node from the BucketArray
		// Complexity: O(1)
		//------------------------------------------------------------------
		private void RemoveNodeFromBucket(GmpNode objNode)
		{
			// Every node is in exactly one bucket from InitialiseWorkspace until it is
			// deactivated, so the stored list is never null for an active node.
			GmpNodeList currentBucket = mobjNodeBucket[objNode];
			currentBucket.Remove(objNode);
			mobjNodeBucket[objNode] = null;
		}

		//------------------------------------------------------------------
		// Selects the node with the largest out-in degree difference to
		// place it next in the node sequence (after removing from bucket). 
		// It is assumed that no Source or Sink Nodes are present in the buckets.
		//------------------------------------------------------------------
		private GmpNode SelectNodeFromBucket()
		{
			// The scan goes down from the highest recorded index, so the first non-empty bucket
			// holds the largest out-in difference.
			for (int currentBucketIndex = mlngTopBucket; currentBucketIndex >= 0; currentBucketIndex--)
			{
				GmpNodeList currentBucket = mobjBucketArray[currentBucketIndex];

				if (currentBucket != null && currentBucket.Count > 0)
				{
					// Caching the found index makes later scans start there rather than at the old
					// top.
					mlngTopBucket = currentBucketIndex;

					GmpNode firstNode = currentBucket.First;
					int firstIndegree = mobjInEdges [firstNode].Count;
					GmpNode selectedNode = firstNode;

					//Iterate through the current bucket to find the node having minimal indegree.
					GmpNode currentNode = firstNode;
					do
					{
						int currentIndegree = mobjInEdges [currentNode].Count;

						// A strict comparison keeps the earliest node in the bucket when
						// in-degrees tie.
						if (currentIndegree < firstIndegree)
						{
							selectedNode = currentNode;
							firstIndegree = currentIndegree;
						}
						currentNode = currentBucket.Succ(currentNode);
					}
					while (currentNode != null);

					return selectedNode;
				}
			}

			// Reached only if no active node is in the degree buckets. The caller checks the
			// active count first to avoid this.
			return null;
		}

		//--------------------------------------------------------------------------
		// Removes the given node for immediate consideration in
		// the selection algorithm.
		// Complexity: O(|V| + |E|)
		//--------------------------------------------------------------------------
		private void DeActivateNode(GmpNode objNode)
		{
			// First, take the node out of its bucket and update the active
			// count to reflect its departure.

			RemoveNodeFromBucket(objNode);
			// This runs before the neighbour updates because those updates do not change the
			// active count.
			mlngActiveNodeCount = mlngActiveNodeCount - 1;

			//Update any node in the graph that may have to be placed
			//in another bucket because of its relationship with
			//objNode.
			GmpEdgeList inList = mobjInEdges[objNode];

			foreach(GmpEdge edge in inList)
			{
				GmpNode affected = edge.Source;
				if (affected == objNode)
				{
					continue;
				}
				// A neighbour is taken out of its bucket before its degree changes, then
				// reinserted by its new degree. It may move to sinks or sources. Every neighbour
				// of the node is still active, because deactivated nodes were already removed from
				// their neighbours' lists.
				RemoveNodeFromBucket(affected);
				mobjOutEdges[affected].Remove(edge);
				InsertNodeInBucket(affected);
			}

			GmpEdgeList outList = mobjOutEdges[objNode];

			foreach(GmpEdge edge in outList)
			{
				GmpNode affected = edge.Target;
				if (affected == objNode)
				{
					continue;
				}
				RemoveNodeFromBucket(affected);
				mobjInEdges[affected].Remove(edge);
				InsertNodeInBucket(affected);
			}
		}

		//------------------------------------------------------------------
		// For debugging purpose - prints each node !!! 
		//------------------------------------------------------------------
		private void DumpNodeBucket(GmpNode objNode, string filePath)
		{
			// The file is opened in append mode, so repeated dumps pile up in one file.
			using(StreamWriter sw= new StreamWriter(filePath, true))
			{
				if (objNode != null)
				{
					sw.WriteLine("KeyNode:  (" + objNode.ID + ", " + objNode.SeqId + ")");
				}
				int seqArraySize = mobjNodeBucket.Count;
				sw.WriteLine("Count = " + seqArraySize);
				foreach(GmpNode node in mobjGraph.AllNodes)
				{
					sw.Write("Node:  (" + node.ID + ", " + node.SeqId + ") ==> NodeList:");
					GmpNodeList objList = mobjNodeBucket[node];
					if (objList == null) 
					{
						sw.Write("  null\n");
					}
					else
					{
						foreach(GmpNode ndp in objList)
						{
							sw.Write("  (" + ndp.ID + ", " + ndp.SeqId + ")");
						}

						sw.Write("\n");

					}
				}

				sw.Write("-----------------------------------------\n");
			}
		}
	}
}
