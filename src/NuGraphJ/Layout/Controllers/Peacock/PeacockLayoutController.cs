/*
 * Lays out a graph by splitting it into connected components, running a force-directed peacock
 * layout inside each one, then packing the components with a component layout. InternalCompute
 * fixes the order of steps. Components are found, and every component holding a selected vertex is
 * merged into component 0. The first selected vertex's centre is recorded, then the per-component
 * layouts and axial alignment run and the components are packed. Finally the whole layout is
 * shifted so that vertex sits back at its recorded centre. The per-component steps share one
 * UndirectedComponentGraph whose CurrentComponent must be set before each algorithm is built.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors;
namespace i2.Notebook.NuGraphJ.Layout.Controllers.Peacock
{
	public class PeacockLayoutController<TGraph, TVertex, TEdge> : LayoutController<TGraph, TVertex, TEdge> where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IUndirectedAdjacencyListGraph<TVertex, TEdge> where TVertex : class where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>
	{
		private PeacockLayoutSettings mPeacockLayoutSettings;
		private i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings mComponentLayoutSettings;

		/// <summary>
		/// Selected vertices go to the base class as the vertex selection and no edge selection is
		/// given; in the layout steps they act as pinned vertices.
		/// </summary>
		public PeacockLayoutController(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, IComparer<TVertex> vertexComparer, List<TVertex> selectedVertices, PeacockLayoutSettings peacockLayoutSettings, i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings componentLayoutSettings, i2.Notebook.NuGraphJ.Computations.NgCancellationToken cancelToken)
			: base(visitedGraph, visitedLayout, vertexComparer, selectedVertices, null, cancelToken)
		{
			// Both settings are passed through copy constructors, so the controller reads its own
			// instances rather than the caller's objects.
			this.mPeacockLayoutSettings = new PeacockLayoutSettings(peacockLayoutSettings);
			this.mComponentLayoutSettings = new i2.Notebook.NuGraphJ.Layout.Controllers.Component.ComponentLayoutSettings(componentLayoutSettings);
		}

		protected override void InternalCompute()
		{
			int componentCount = 0;
			Dictionary<TVertex, int> componentMap = this.FindConnectedComponents(out componentCount);
			// Merging must come before the layouts, because the layout steps pin and align
			// selected vertices only in component 0.
			componentCount = MergeConstrainedComponents(componentCount, componentMap);
			TVertex fixedVertex = default(TVertex);
			// Recorded before any layout moves vertices, so RestoreFixedPoint can undo the net
			// drift of the first selected vertex.
			NgPoint fixedPoint = RecordFixedPoint(out fixedVertex);
			DoPeacockLayout(componentMap, componentCount);
			DoComponentLayout(componentMap, componentCount);
			RestoreFixedPoint(fixedVertex, fixedPoint);
		}

		/// <summary>
		/// Fills a vertex-to-component-number map sized for every vertex and reports the count; the
		/// numbers are used as array indices below, so they are taken to lie in
		/// 0..componentCount-1.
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
		/// Renumbers so every component containing a selected vertex becomes component 0 and the
		/// rest become 1, 2, ... in their old order, then returns the new count. Example: 5
		/// components with selections in 1 and 3 give the remap 0-&gt;1, 1-&gt;0, 2-&gt;2, 3-&gt;0,
		/// 4-&gt;3 and a result of 5 - 2 + 1 = 4.
		/// </summary>
		private int MergeConstrainedComponents(int componentCount, Dictionary<TVertex, int> componentMap)
		{
			int constrainedCount = 0;
			bool[] constrained = new bool[componentCount];
			for (int component = 0; component < componentCount; component++)
			{
				constrained[component] = false;
			}
			if (this.SelectedVertices != null)
			{
				foreach (TVertex vertex in this.SelectedVertices)
				{
					// Each selected vertex must be a key in componentMap; a vertex selected twice,
					// or two selections in one component, count that component once.
					int component = componentMap[vertex];
					if (!constrained[component])
					{
						constrainedCount++;
						constrained[component] = true;
					}
				}
			}
			// With no selection or an empty one, the numbering from the connected-components pass
			// is kept as it is.
			if (constrainedCount == 0)
			{
				return componentCount;
			}
			Dictionary<int, int> componentRemap = new Dictionary<int, int>(componentCount);
			int nextComponent = 1;
			for (int component = 0; component < componentCount; component++)
			{
				if (constrained[component])
				{
					componentRemap[component] = 0;
				}
				else
				{
					componentRemap[component] = nextComponent++;
				}
			}
			foreach (TVertex vertex in this.VisitedGraph.Vertices)
			{
				// Rewrites each vertex's number in place, so the same map then drives both the
				// peacock and the component layouts.
				componentMap[vertex] = componentRemap[componentMap[vertex]];
			}
			return componentCount - constrainedCount + 1;
		}

		/// <summary>
		/// Wraps the graph in a component view and runs one pass per component for the chosen
		/// style, then axial alignment, then, when required, a vertical flip of each component.
		/// </summary>
		private void DoPeacockLayout(Dictionary<TVertex, int> componentMap, int componentCount)
		{
			UndirectedComponentGraph<TGraph, TVertex, TEdge> componentGraph = new UndirectedComponentGraph<TGraph, TVertex, TEdge>(this.VisitedGraph, componentMap);
			if (this.mPeacockLayoutSettings.PeacockStyle == PeacockStyleEnum.Compact)
			{
				DoCompactPeacockLayout(componentGraph);
			}
			else
			{
				DoClassicPeacockLayout(componentGraph);
			}
			DoAxialAlignment(componentGraph);
			if (this.VerticalInversionRequired == true)
			{
				DoComponentInvertY(componentGraph);
			}
		}

		/// <summary>
		/// Used for both the Classic and NeoClassic styles; ClassicMode is true only for Classic.
		/// Selected vertices are pinned only in component 0, which after merging holds all of them.
		/// </summary>
		private void DoClassicPeacockLayout(UndirectedComponentGraph<TGraph, TVertex, TEdge> componentGraph)
		{
			for (int component = 0; component < componentGraph.ComponentCount; component++)
			{
				// The shared component graph must point at this component before the algorithm is
				// created and computed.
				componentGraph.CurrentComponent = component;
				i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.ClassicPeacockLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge> layout = new i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.ClassicPeacockLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(componentGraph, this.VisitedLayout, GetCancellationToken());
				layout.ClassicMode = this.mPeacockLayoutSettings.PeacockStyle == PeacockStyleEnum.Classic;
				layout.TargetLength = this.mPeacockLayoutSettings.TargetLength;
				if (component == 0 && this.SelectedVertices != null)
				{
					foreach (TVertex vertex in this.SelectedVertices)
					{
						layout.SetFixedVertex(vertex, true);
					}
				}
				layout.Compute();
			}
		}

		/// <summary>
		/// Same per-component loop as the classic path, but with the compact algorithm and no mode
		/// flag.
		/// </summary>
		private void DoCompactPeacockLayout(UndirectedComponentGraph<TGraph, TVertex, TEdge> componentGraph)
		{
			for (int component = 0; component < componentGraph.ComponentCount; component++)
			{
				componentGraph.CurrentComponent = component;
				i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.CompactPeacockLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge> layout = new i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.CompactPeacockLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(componentGraph, this.VisitedLayout, GetCancellationToken());
				layout.TargetLength = this.mPeacockLayoutSettings.TargetLength;
				if (component == 0 && this.SelectedVertices != null)
				{
					foreach (TVertex vertex in this.SelectedVertices)
					{
						layout.SetFixedVertex(vertex, true);
					}
				}
				layout.Compute();
			}
		}

		/// <summary>
		/// Aligns each component along an axis. Component 0 is skipped when it holds two or more
		/// selected vertices, so their pinned positions stay as laid out. With exactly one selected
		/// vertex, that vertex becomes the alignment's fixed vertex.
		/// </summary>
		private void DoAxialAlignment(UndirectedComponentGraph<TGraph, TVertex, TEdge> componentGraph)
		{
			for (int component = 0; component < componentGraph.ComponentCount; component++)
			{
				componentGraph.CurrentComponent = component;
				int fixedCount = 0;
				TVertex fixedVertex = default(TVertex);
				if (component == 0 && this.SelectedVertices != null && this.SelectedVertices.Count > 0)
				{
					fixedCount = this.SelectedVertices.Count;
					fixedVertex = this.SelectedVertices[0];
				}
				if (fixedCount <= 1)
				{
					i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous.AxialAlignmentLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge> alignment = new i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous.AxialAlignmentLayoutAlgorithm<UndirectedComponentGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(componentGraph, this.VisitedLayout, GetCancellationToken());
					if (fixedCount == 1)
					{
						alignment.FixedVertex = fixedVertex;
					}
					// An aspect ratio below 1.0 in the component settings selects portrait
					// alignment.
					alignment.PortraitMode = this.mComponentLayoutSettings.AspectRatio < 1.0;
					alignment.Compute();
				}
			}
		}

		/// <summary>
		/// Flips each component vertically on its own, using the component view's vertex and edge
		/// sets.
		/// </summary>
		private void DoComponentInvertY(UndirectedComponentGraph<TGraph, TVertex, TEdge> componentGraph)
		{
			for (int component = 0; component < componentGraph.ComponentCount; component++)
			{
				componentGraph.CurrentComponent = component;
				this.VisitedLayout.InvertY(componentGraph.Vertices, componentGraph.Edges);
			}
		}

		/// <summary>
		/// Packs the laid-out components using the component settings and passes null as the remap.
		/// When vertical inversion is required, the whole layout is then flipped once more.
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

		/// <summary>
		/// Returns the centre of the first selected vertex and outputs that vertex; with nothing
		/// selected it returns the default point and a null vertex.
		/// </summary>
		private NgPoint RecordFixedPoint(out TVertex fixedVertex)
		{
			NgPoint fixedPoint = default(NgPoint);
			fixedVertex = default(TVertex);
			if (this.SelectedVertices != null && this.SelectedVertices.Count > 0)
			{
				fixedVertex = this.SelectedVertices[0];
				fixedPoint = this.VisitedLayout[fixedVertex].Center;
			}
			return fixedPoint;
		}

		/// <summary>
		/// Translates the whole layout by the recorded centre minus the current one: recorded (100,
		/// 50) and current (30, 20) give an offset of (70, 30). Skipped when fixedVertex is null.
		/// </summary>
		private void RestoreFixedPoint(TVertex fixedVertex, NgPoint fixedPoint)
		{
			if (fixedVertex != null)
			{
				NgPoint currentPoint = this.VisitedLayout[fixedVertex].Center;
				double dx = fixedPoint.X - currentPoint.X;
				double dy = fixedPoint.Y - currentPoint.Y;
				NgVector offset = new NgVector(dx, dy);
				this.VisitedLayout.Translate(offset);
			}
		}
	}
}
