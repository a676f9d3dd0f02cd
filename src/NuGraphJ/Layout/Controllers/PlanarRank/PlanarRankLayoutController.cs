/*
 * Lays out each connected component of a graph with a planar rank layout and then packs the
 * components with a component layout. It takes an edge selection rather than a vertex selection
 * and does not merge components. It numbers the components, builds a separate UGraph for each and
 * lays each one out into the shared layout. It then arranges the components and, when required,
 * inverts the whole layout vertically.
 */
using System.Collections.Generic;
using System.Collections;
using i2.Notebook.NuGraphJ.Layout.Enums;
namespace i2.Notebook.NuGraphJ.Layout.Controllers.PlanarRank
{
	public class PlanarRankLayoutController<TGraph, TVertex, TEdge> : LayoutController<TGraph, TVertex, TEdge> where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IUndirectedAdjacencyListGraph<TVertex, TEdge> where TVertex : class where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>
	{
		private PlanarRankLayoutSettings mPlanarRankLayoutSettings;
		private i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings mComponentLayoutSettings;

		/// <summary>
		/// The edge selection goes to the base class and no vertex selection is given; settings
		/// pass through copy constructors so the controller keeps its own instances.
		/// </summary>
		public PlanarRankLayoutController(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, IComparer<TVertex> vertexComparer, List<TEdge> selectedEdges, PlanarRankLayoutSettings planarRankLayoutSettings, i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings componentLayoutSettings, i2.Notebook.NuGraphJ.Computations.NgCancellationToken cancelToken)
			: base(visitedGraph, visitedLayout, vertexComparer, null, selectedEdges, cancelToken)
		{
			this.mPlanarRankLayoutSettings = new PlanarRankLayoutSettings(planarRankLayoutSettings);
			this.mComponentLayoutSettings = new i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings(componentLayoutSettings);
		}

		protected override void InternalCompute()
		{
			int componentCount = 0;
			Dictionary<TVertex, int> componentMap = this.FindConnectedComponents(out componentCount);
			DoPlanarRankLayout(componentMap, componentCount);
			DoComponentLayout(componentMap, componentCount);
		}

		/// <summary>
		/// Fills the vertex-to-component map and the count that both later steps rely on.
		/// </summary>
		private Dictionary<TVertex, int> FindConnectedComponents(out int componentCount)
		{
			Dictionary<TVertex, int> componentMap = new Dictionary<TVertex, int>(this.VisitedGraph.VertexCount);
			i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity.ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> connectedComponents = new i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity.ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(this.VisitedGraph, componentMap, GetCancellationToken());
			connectedComponents.Compute();
			componentCount = connectedComponents.ComponentCount;
			return componentMap;
		}

		/// <summary>
		/// Indexes componentList by component number, so the list built from componentMap is taken
		/// to follow those numbers. A base edge is set only when SelectBoundary is true and the
		/// component's edge selection is non-empty, and then only its first edge is used;
		/// AlternateBoundary feeds BaseFlip either way.
		/// </summary>
		private void DoPlanarRankLayout(Dictionary<TVertex, int> componentMap, int componentCount)
		{
			List<i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>> componentList = BuildComponentList(componentMap, componentCount);
			for (int component = 0; component < componentCount; component++)
			{
				i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge> componentGraph = componentList[component];
				List<TEdge> selectEdges = GetComponentEdgeSelection(component, componentMap);
				// Each algorithm works on the component's own UGraph but writes positions into the
				// shared VisitedLayout, where the component layout later finds them.
				i2.Notebook.NuGraphJ.Layout.Algorithms.Rank.PlanarRankLayoutAlgorithm<i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>, TVertex, TEdge> layout = new i2.Notebook.NuGraphJ.Layout.Algorithms.Rank.PlanarRankLayoutAlgorithm<i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>, TVertex, TEdge>(componentGraph, this.VisitedLayout, this.VertexComparer, GetCancellationToken());
				layout.BaseFlip = this.mPlanarRankLayoutSettings.AlternateBoundary;
				if (this.mPlanarRankLayoutSettings.SelectBoundary == true && selectEdges.Count > 0)
				{
					layout.BaseEdge = selectEdges[0];
				}
				layout.LayerJustification = this.mPlanarRankLayoutSettings.LayerJustification;
				layout.LayerSeparation = this.mPlanarRankLayoutSettings.LayerSeparation;
				layout.VertexSeparation = this.mPlanarRankLayoutSettings.VertexSeparation;
				layout.LayoutOrientation = this.mPlanarRankLayoutSettings.LayoutOrientation;
				layout.Compute();
			}
		}

		/// <summary>
		/// Copies each component into a new UGraph made by the factory, grouping vertices by their
		/// number in componentMap.
		/// </summary>
		private List<i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>> BuildComponentList(Dictionary<TVertex, int> componentMap, int componentCount)
		{
			i2.Notebook.NuGraphJ.Graphs.Representations.Factories.UGraphFactory<TVertex, TEdge> factory = new i2.Notebook.NuGraphJ.Graphs.Representations.Factories.UGraphFactory<TVertex, TEdge>();
			List<i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>> components = i2.Notebook.NuGraphJ.Graphs.Algorithms.AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge, i2.Notebook.NuGraphJ.Graphs.Representations.UGraph<TVertex, TEdge>>(this.VisitedGraph, componentMap, factory);
			return components;
		}

		/// <summary>
		/// Packs the laid-out components using the component settings and passes null as the remap.
		/// When vertical inversion is required, the whole layout is then flipped.
		/// </summary>
		private void DoComponentLayout(Dictionary<TVertex, int> componentMap, int componentCount)
		{
			Dictionary<TVertex, int> componentRemap = null;
			i2.Notebook.NuGraphJ.Layout.Algorithms.Component.ComponentLayoutAlgorithm<TGraph, TVertex, TEdge> layout = new i2.Notebook.NuGraphJ.Layout.Algorithms.Component.ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>(this.VisitedGraph, this.VisitedLayout, componentMap, componentRemap, this.VertexComparer, GetCancellationToken());
			layout.AspectRatio = this.mComponentLayoutSettings.AspectRatio;
			layout.ComponentSeparation = this.mComponentLayoutSettings.ComponentSeparation;
			layout.Origin = this.mComponentLayoutSettings.Origin;
			layout.SingleRow = this.mComponentLayoutSettings.SingleRow;
			layout.OrderByHeight = this.mComponentLayoutSettings.OrderByHeight;
			layout.SubRowPacking = this.mComponentLayoutSettings.SubRowPacking;
			layout.SingletonLayout = this.mComponentLayoutSettings.SingletonLayout;
			layout.Compute();
			if (this.VerticalInversionRequired == true)
			{
				this.VisitedLayout.InvertY();
			}
		}
	}
}
