/*
 * Sets up and runs the ordinary rank layout. InternalCompute clears edge paths, builds a GmpGraph
 * and a GdpLayout plus a list of back edges, and hands them to GdpRankLayout with the separation,
 * orientation, justification and node-ordering settings of this object. Once Compute finishes,
 * back-edge geometry is reversed and each edge's labels are spread on its longest segment. Unlike
 * the planar variant, it takes no base edge or non-planar embedding setting, and it requires
 * directed adjacency from the graph.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Layout.Compatibility;
using i2.Notebook.NuGraphJ.Layout.Enums;


namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Rank
{
	/// <summary>
	/// Represents the rank layout
	/// </summary>
	/// <typeparam name="TVertex">Vertex type</typeparam>
	/// <typeparam name="TEdge">Edge type</typeparam>
	public sealed partial class
		RankLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IDirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// Used by GmpNodeComparer to order vertices. When null, ordering falls back to node IDs.
		/// </summary>
		IComparer<TVertex> mVertexComparer;
		double mLayerSeparation;
		double mVertexSeparation;
		LayoutOrientationEnum mLayoutOrientation;
		LayerJustificationEnum mLayerJustification;


		public RankLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout,
			IComparer<TVertex> vertexComparer)
			: this(visitedGraph, visitedLayout, vertexComparer, NgCancellationToken.None)
		{
		}


		/// <summary>
		/// Defaults are 80 units of layer and vertex separation, top-to-bottom orientation and
		/// middle justification.
		/// </summary>
		public RankLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout,
			IComparer<TVertex> vertexComparer, NgCancellationToken cancelToken)
			: base(visitedGraph, visitedLayout, cancelToken)
		{
			mVertexComparer = vertexComparer;
			mLayerSeparation = 80;
			mVertexSeparation = 80;
			mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
			mLayerJustification = LayerJustificationEnum.Middle;
		}


		public double LayerSeparation
		{
			get { return mLayerSeparation; }
			set { mLayerSeparation = value; }
		}


		public double VertexSeparation
		{
			get { return mVertexSeparation; }
			set { mVertexSeparation = value; }
		}


		public LayoutOrientationEnum LayoutOrientation
		{
			get { return mLayoutOrientation; }
			set { mLayoutOrientation = value; }
		}


		public LayerJustificationEnum LayerJustification
		{
			get { return mLayerJustification; }
			set { mLayerJustification = value; }
		}


		/// <summary>
		/// No setter exists, so the comparer is fixed when the object is constructed.
		/// </summary>
		public IComparer<TVertex> VertexComparer
		{
			get { return mVertexComparer; }
		}


		protected override void InternalCompute()
		{
			// Existing edge paths are removed before the graph is rebuilt, so no earlier routing
			// carries into this layout.
			VisitedLayout.ClearEdgePaths(VisitedGraph.Edges);

			GmpGraph gmpGraph;
			GdpLayout gdpLayout;
			// gmpGraph and gdpLayout come back through out parameters. The returned list holds the
			// edges whose geometry is reversed after the layout.
			System.Collections.Generic.List<TEdge> backEdges = BuildGmpGraph(out gmpGraph, out gdpLayout);

			// CurvedEdges false asks for straight segments. The wrapped comparer lets
			// GdpRankLayout order GmpNodes by their vertices.
			GdpRankLayout layout = new GdpRankLayout(gmpGraph, gdpLayout)
			{
				LayerSeparation = LayerSeparation, NodeSeparation = VertexSeparation,
				Orientation = this.ConvertToGdpHierarchyOrientation(LayoutOrientation),
				Justification = ConvertToGdpLayerJustification(LayerJustification),
				CurvedEdges = false,
				NodeComparer = new GmpNodeComparer(mVertexComparer),
			};

			layout.Compute();

			// Reversal needs the computed geometry, so it follows Compute. Label placement comes
			// last so that it uses the final segments.
			VisitedLayout.ReverseGeometry(backEdges);

			// distribute edge labels
			foreach (TEdge edge in VisitedGraph.Edges)
				VisitedLayout.DistributeLabelsOnLongestSegment(edge);
		}


		/// <summary>
		/// Unmatched values fall back to the initial RightToLeft; for example, BottomToTop maps to
		/// GdpHierarchyOrientation.BottomToTop.
		/// </summary>
		private GdpHierarchyOrientation ConvertToGdpHierarchyOrientation(LayoutOrientationEnum layoutDirection)
		{
			GdpHierarchyOrientation orientation = GdpHierarchyOrientation.RightToLeft;

			if (layoutDirection == LayoutOrientationEnum.LeftToRight)
				orientation = GdpHierarchyOrientation.LeftToRight;
			else if (layoutDirection == LayoutOrientationEnum.TopToBottom)
				orientation = GdpHierarchyOrientation.TopToBottom;
			else if (layoutDirection == LayoutOrientationEnum.RightToLeft)
				orientation = GdpHierarchyOrientation.RightToLeft;
			else if (layoutDirection == LayoutOrientationEnum.BottomToTop)
				orientation = GdpHierarchyOrientation.BottomToTop;

			return orientation;
		}


		/// <summary>
		/// Any value other than Top, Middle or Bottom keeps Middle.
		/// </summary>
		private GdpLayerJustification ConvertToGdpLayerJustification(LayerJustificationEnum layerJustification)
		{
			GdpLayerJustification justification = GdpLayerJustification.Middle;

			if (layerJustification == LayerJustificationEnum.Top)
				justification = GdpLayerJustification.Top;
			else if (layerJustification == LayerJustificationEnum.Middle)
				justification = GdpLayerJustification.Middle;
			else if (layerJustification == LayerJustificationEnum.Bottom)
				justification = GdpLayerJustification.Bottom;

			return justification;
		}


		private class GmpNodeComparer : IComparer<GmpNode>
		{
			private IComparer<TVertex> mVertexComparer;


			public GmpNodeComparer(IComparer<TVertex> vertexComparer)
			{
				mVertexComparer = vertexComparer;
			}


			/// <summary>
			/// Without a vertex comparer, IDs are compared as culture-sensitive strings. Otherwise
			/// both nodes are looked up as vertices in n1's graph and compared. An exception from
			/// the lookup, cast or comparer yields 0, so that pair is treated as equal.
			/// </summary>
			public int Compare(GmpNode n1, GmpNode n2)
			{
				int result = 0;

				try
				{
					if (mVertexComparer == null)
						result = string.Compare(n1.ID, n2.ID);
					else
					{
						GmpGraph currGraph = n1.Graph;
						TVertex v1 = (TVertex)currGraph[n1];
						TVertex v2 = (TVertex)currGraph[n2];

						result = mVertexComparer.Compare(v1, v2);
					}
				}
				catch (Exception ex)
				{
					string stop = ex.Message;
					result = 0;
				}

				return result;
			}
		}
	}
}
