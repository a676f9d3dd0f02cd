/*
 * Sets up and runs a planar rank layout on the visited graph. InternalCompute clears old edge
 * paths, then builds a GmpGraph, a GdpLayout, the base edge and a list of back edges. It passes
 * these to GdpPlanarRankLayout with settings copied from this object's properties. After Compute,
 * the back edges have their geometry reversed and each edge's labels are placed on its longest
 * segment. Properties are read only inside InternalCompute, so they must be set before the layout
 * runs.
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
	/// Represents the planar rank layout
	/// </summary>
	/// <typeparam name="TVertex">Vertex type</typeparam>
	/// <typeparam name="TEdge">Edge type</typeparam>
	public sealed partial class
		PlanarRankLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// Converted to a GmpEdge and passed to the planar layout as its base edge. It starts as
		/// default(TEdge), which is null for reference edge types.
		/// </summary>
		TEdge mBaseEdge;
		bool mBaseFlip;
		/// <summary>
		/// Passed straight to the planar layout's EmbedNonPlanar setting, and true unless changed.
		/// </summary>
		bool mEmbedNonPlanar;

		/// <summary>
		/// Orders vertices through GmpNodeComparer. It may be null, and then node IDs are compared
		/// instead.
		/// </summary>
		IComparer<TVertex> mVertexComparer;
		double mLayerSeparation;
		double mVertexSeparation;
		LayoutOrientationEnum mLayoutOrientation;
		LayerJustificationEnum mLayerJustification;


		public PlanarRankLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout,
			IComparer<TVertex> vertexComparer)
			: this(visitedGraph, visitedLayout, vertexComparer, NgCancellationToken.None)
		{
		}


		/// <summary>
		/// Defaults are 80 units between layers and between vertices, top-to-bottom orientation and
		/// middle justification.
		/// </summary>
		public PlanarRankLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout,
			IComparer<TVertex> vertexComparer, NgCancellationToken cancelToken)
			: base(visitedGraph, visitedLayout, cancelToken)
		{
			mBaseEdge = default(TEdge);
			mBaseFlip = false;
			mEmbedNonPlanar = true;

			mVertexComparer = vertexComparer;
			mLayerSeparation = 80;
			mVertexSeparation = 80;
			mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
			mLayerJustification = LayerJustificationEnum.Middle;
		}


		public TEdge BaseEdge
		{
			get { return mBaseEdge; }
			set { mBaseEdge = value; }
		}


		public bool BaseFlip
		{
			get { return mBaseFlip; }
			set { mBaseFlip = value; }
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


		public bool EmbedNonPlanar
		{
			get { return mEmbedNonPlanar; }
			set { mEmbedNonPlanar = value; }
		}


		/// <summary>
		/// Read-only, so the comparer can only be supplied through a constructor.
		/// </summary>
		public IComparer<TVertex> VertexComparer
		{
			get { return mVertexComparer; }
		}


		protected override void InternalCompute()
		{
			// Paths of all edges are cleared first, so the new layout does not start from routes
			// left by an earlier run.
			VisitedLayout.ClearEdgePaths(VisitedGraph.Edges);

			GmpGraph gmpGraph;
			GdpLayout gdpLayout;
			GmpEdge gmpBaseEdge;
			System.Collections.Generic.List<TEdge> backEdges = BuildGmpGraph(out gmpGraph, out gdpLayout, out gmpBaseEdge);

			GdpPlanarRankLayout layout = new GdpPlanarRankLayout(gmpGraph, gdpLayout)
			{
				BaseEdge = gmpBaseEdge,
				BaseFlip = BaseFlip,
				LayerSeparation = LayerSeparation,
				NodeSeparation = VertexSeparation,
				Orientation = this.ConvertToGdpHierarchyOrientation(LayoutOrientation),
				Justification = ConvertToGdpLayerJustification(LayerJustification),
				EmbedNonPlanar = EmbedNonPlanar,
				CurvedEdges = false,
				NodeComparer = new GmpNodeComparer(mVertexComparer),
			};

			layout.Compute();

			// This must come after Compute, because only then does the back edges' geometry exist
			// to be reversed. Labels are placed last so that they sit on the final segments.
			VisitedLayout.ReverseGeometry(backEdges);

			// distribute edge labels
			foreach (TEdge edge in VisitedGraph.Edges)
				VisitedLayout.DistributeLabelsOnLongestSegment(edge);
		}


		/// <summary>
		/// Values other than the four named orientations keep the initial RightToLeft; for example,
		/// TopToBottom maps to GdpHierarchyOrientation.TopToBottom.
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
		/// Top, Middle and Bottom map to their Gdp counterparts, and any other value yields Middle.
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
			/// With no vertex comparer, nodes are ordered by a culture-sensitive comparison of
			/// their IDs. Otherwise both nodes are mapped back to vertices through n1's graph, and
			/// the vertex comparer decides. Any exception, such as a failed cast, makes the pair
			/// compare as equal (0) rather than ending the layout.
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
