using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Layout.Algorithms;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	/// <summary>
	/// The multilayer rank-layout algorithm.
	/// 
	/// References:
	///  
	///   [STT88]	K. Sugiyama, S. Tagawa, and M. Toda, "Methods for Visual Understanding of
	///              Hierarchical System Structures," IEEE Trans. Systems, Man,and Cybernetics 11(2),
	///   			pp. 109-125, 1981.
	/// </summary>
	public class GdpRankLayout : LayoutAlgorithmBase<GmpGraph, GmpNode, GmpEdge>
	{
		/// <summary>
		/// Set only by the constructor; the base class also receives the graph and layout.
		/// </summary>
		private GmpGraph mobjTheGraph;							// Only used in InternalCompute().
		private GdpLayout mobjTheLayout;							// Only used in InternalCompute().
		private double mdblLayerSeparation;							// The vertical separation distance
																	//		between two layers.
		private double mdblNodeSeparation;							// The horizontal separation between
																	//		adjacent nodes of a layer.
		private GdpHierarchyOrientation menmOrientation;			// The orientation of the layout.
		private GdpLayerJustification menmJustification;			// The jusification used when drawing layers
																	//		of different sizes.
		private bool mblnCurvedEdges;								// Swtich to enable/disable computation of
																	//		edge-bend positions.
		private IComparer<GmpNode> mobjNodeComparer;				// For "permutation" of the sequence of nodes.


		/// <summary>
		/// Constructor
		/// </summary>
		public GdpRankLayout(GmpGraph visitedGraph, GdpLayout layout) : this(visitedGraph, layout, NgCancellationToken.None)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		public GdpRankLayout(GmpGraph visitedGraph, GdpLayout layout, NgCancellationToken cancelToken) : base(visitedGraph, layout, cancelToken)
		{
			mobjTheGraph = visitedGraph;
			mobjTheLayout = layout;
			this.mdblLayerSeparation = 80;
			this.mdblNodeSeparation = 80;
			this.menmOrientation = GdpHierarchyOrientation.TopToBottom;
			this.menmJustification = GdpLayerJustification.Middle;
			this.mblnCurvedEdges = false;
			this.mobjNodeComparer = null;
		}

		/// <summary>
		/// Provides access to the visited node-link specific graph.
		/// </summary>
		public GmpGraph Graph
		{
			get
			{
				return this.mobjTheGraph;
			}
		}

		/// <summary>
		/// Gets or sets the vertical separation distance between two layers.
		/// </summary>
		public double LayerSeparation
		{
			get
			{
				return mdblLayerSeparation;
			}
			set
			{
				mdblLayerSeparation = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal separation between adjacent nodes of a layer.
		/// </summary>
		public double NodeSeparation
		{
			get
			{
				return mdblNodeSeparation;
			}
			set
			{
				mdblNodeSeparation = value;
			}
		}

		/// <summary>
		/// Gets or sets the orientation of the layout.
		/// </summary>
		public GdpHierarchyOrientation Orientation
		{
			get
			{
				return menmOrientation;
			}
			set
			{
				menmOrientation = value;
			}
		}

		/// <summary>
		/// Gets or sets the jusification used when drawing layers of different sizes.
		/// </summary>
		public GdpLayerJustification Justification
		{
			get
			{
				return menmJustification;
			}
			set
			{
				menmJustification = value;
			}
		}

		/// <summary>
		/// Gets or sets the swtich which enables/disables computation of edge-bend positions.
		/// </summary>
		public bool CurvedEdges
		{
			get
			{
				return mblnCurvedEdges;
			}
			set
			{
				mblnCurvedEdges = value;
			}

		}

		/// <summary>
		/// Gets or sets the comparer object for "permutation" of the sequence of nodes.
		/// </summary>
		public IComparer<GmpNode> NodeComparer
		{
			get
			{
				return mobjNodeComparer;
			}
			set
			{
				mobjNodeComparer = value;
			}
		}


		/// <summary>
		/// The flow-chart of the layout.
		/// </summary>
		protected override void InternalCompute()
		{
			// Step 0: if |V|<= 2 we take another layout.
			if (DoSmallLayout())
			{
				return;
			}

			// Step 1: rank (layer) assignment.
			GdpHierarchy objHierarchy = DoLayerAssignment();

			// Step 2: crossing minimization.
			DoOrderAssignment(objHierarchy);

			// Step 3: create layout.
			DoPositionAssignment(objHierarchy);

		}


		private bool DoSmallLayout()
		{
			bool blnSmallLayout = false;

			if (mobjTheGraph.NodeCount < 2 || (mobjTheGraph.NodeCount == 2 && mobjTheGraph.AllEdges.First != null))
			{
				blnSmallLayout = true;

				// Edge paths are cleared here because this route skips the hierarchy layout that
				// would otherwise set them.
				mobjTheLayout.ClearAllEdgePaths();

				// A graph with no nodes is still reported as small and is left with no positions.
				if (mobjTheGraph.NodeCount == 1)
				{
					GmpNode node = mobjTheGraph.AllNodes.First;
					mobjTheLayout.SetCenter(node, 0, 0);
				}
				else if (mobjTheGraph.NodeCount == 2)
				{
					// With two nodes this takes the first edge, which the check above ensures
					// exists. The edge direction decides which node goes at the origin.
					GmpEdge edge = mobjTheGraph.AllEdges.First;
					GmpNode nodeFrom = edge.Source;
					mobjTheLayout.SetCenter(nodeFrom, 0, 0);
					bool blnBottomToTopOrTopToBottom = menmOrientation == GdpHierarchyOrientation.TopToBottom || menmOrientation == GdpHierarchyOrientation.BottomToTop;
					GmpNode nodeTo = edge.Target;
					double dblDeltaX = 0;
					double dblDeltaY = 0;
					if (blnBottomToTopOrTopToBottom)
					{
						dblDeltaX = 0;
						// The nodes are placed so the gap between their facing edges equals the
						// separation: centre distance = half-height + gap + half-height. Example:
						// half-heights 10 and 15 with gap 80 put the centres 105 apart.
						dblDeltaY = mobjTheLayout.GetSemiHeight(nodeFrom) + mdblLayerSeparation + mobjTheLayout.GetSemiHeight(nodeTo);
					}
					else // RightToLeft or LeftToRight.
					{
						dblDeltaY = 0;
						// Horizontal layouts use NodeSeparation rather than LayerSeparation for
						// the gap between the two nodes.
						dblDeltaX = mobjTheLayout.GetSemiWidth(nodeFrom) + mdblNodeSeparation + mobjTheLayout.GetSemiWidth(nodeTo);
					}
					mobjTheLayout.SetCenter(nodeTo, dblDeltaX, dblDeltaY);

					// The layout is built top-to-bottom or left-to-right and then mirrored for the
					// reversed orientations.
					if (menmOrientation == GdpHierarchyOrientation.BottomToTop)
					{
						mobjTheLayout.InvertY();
					}
					else if (menmOrientation == GdpHierarchyOrientation.RightToLeft)
					{
						mobjTheLayout.InvertX();
					}
				}
			}
			return blnSmallLayout;
		}


		/// <summary>
		/// Step 1: rank (layer) assignment as in STT.
		/// </summary>
		/// <returns>The initial hierarchy object before step 2.</returns>
		private GdpHierarchy DoLayerAssignment()
		{
			// Do the rank assignment.
			GdpOptNodeRanking objAssignment;
			GmpNodeMap<int> objRankFunction;
			GdpGraphCopy objGraphCopy;
			GdpHierarchy objHierarchy;

			objAssignment = new GdpOptNodeRanking();
			// Balanced ranks spread nodes more evenly across the layers.
			objAssignment.BalanceRanks = true;

			objRankFunction = objAssignment.DoRankAssignment(mobjTheGraph);

			// Prepare the layer structure.
			objGraphCopy = new GdpGraphCopy(mobjTheGraph);
			objHierarchy = new GdpHierarchy(objGraphCopy, objRankFunction);

			return objHierarchy;
		}


		/// <summary>
		/// Step 2: crossing minimzation.
		/// 
		/// Two ordering heuristics are executed:
		///  - DFS (top-down),
		///  - a modified Sugiyama algorithm with the weighted median and transpose heuristics.
		/// </summary>
		private void DoOrderAssignment(GdpHierarchy objHierarchy)
		{

			// Run the DFS algorithm.
			// We define the DFS Order to be a Top-Down order.
			GdpHierarchyOrdering objDfsOrdering = new GdpHierarchyOrdering(objHierarchy);
			// The DFS order gives a starting arrangement, and the Sugiyama passes then refine it.
			objDfsOrdering.DfsOrder = true;
			objDfsOrdering.TopDown = true;
			objDfsOrdering.DoOrderAssignment();

			// Run Sugiyama's algorithm (modified).
			// Do the heuristic for crossing minimization.
			GdpSugiyamaOrdering objSugiyama = new GdpSugiyamaOrdering(objHierarchy);
			// Setting this false selects GdpWeightedMedianHeuristic in LoadTwoLayerCrossMinModule.
			objSugiyama.ConstrainedTwoLayerHeuristic = false;
			objSugiyama.TransposeHeuristic = true;
			objSugiyama.DoOrderAssignment();
		}


		/// <summary>
		/// The positioning by the hierarchy layout algorithm module.
		/// </summary>
		private void DoPositionAssignment(GdpHierarchy objHierarchy)
		{
			GdpOptHierarchyLayout objLayout = new GdpOptHierarchyLayout(objHierarchy, mobjTheLayout);
			objLayout.LayerSeparation = mdblLayerSeparation;
			objLayout.NodeSeparation = mdblNodeSeparation;
			objLayout.Orientation = menmOrientation;
			objLayout.Justification = menmJustification;
			objLayout.CurvedEdges = mblnCurvedEdges;

			objLayout.DoLayout();
		}

	}
}
