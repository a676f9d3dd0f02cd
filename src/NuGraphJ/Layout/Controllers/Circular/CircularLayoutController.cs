/*
 * Lays out a graph as circles, one per connected component, and then packs the circles together.
 * InternalCompute finds a component index for every vertex and runs CircularLayoutAlgorithm on a
 * subgraph of each component, writing positions into the shared VisitedLayout. It then runs
 * ComponentLayoutAlgorithm over the whole graph with the same component map to place the
 * components. Finally it flips the y axis if VerticalInversionRequired is set. With
 * UseSingleCircle every vertex falls into component 0, so one circle is drawn, and selected
 * vertices decide the centre vertex of each circle.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;

using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Circular;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Circular
{
    public class 
      CircularLayoutController<TGraph, TVertex, TEdge> : 
      LayoutController<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// These are private copies made in the constructor, so later edits to the caller's
        /// settings objects do not change a running layout.
        /// </summary>
        private CircularLayoutSettings mCircularLayoutSettings;
        private ComponentLayoutSettings mComponentLayoutSettings;

        /// <summary>
        /// No edge selection is passed to the base, so GetComponentEdgeSelection would return an
        /// empty list here.
        /// </summary>
        public CircularLayoutController(
            TGraph visitedGraph,
            Layout<TVertex, TEdge> visitedLayout,
            IComparer<TVertex> vertexComparer,
            List<TVertex> selectedVertices,
            CircularLayoutSettings circularLayoutSettings,
            ComponentLayoutSettings componentLayoutSettings,
            NgCancellationToken cancelToken
            )
            : base(visitedGraph, visitedLayout, vertexComparer, selectedVertices, null, cancelToken)
        {
            this.mCircularLayoutSettings = new CircularLayoutSettings(circularLayoutSettings);
            this.mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
        }

        protected override void InternalCompute()
        {
            int _ComponentCount;
            // The component map filled here is used by both passes, so the circular pass and the
            // component pass see the same grouping.
            Dictionary<TVertex, int> _ComponentMap = this.FindConnectedComponents(out _ComponentCount);
            this.DoCircularLayout(_ComponentMap, _ComponentCount);
            this.DoComponentLayout(_ComponentMap, _ComponentCount);
        }


        private Dictionary<TVertex, int> 
        FindConnectedComponents(out int componentCount)
        {
            Dictionary<TVertex, int> _ComponentMap = new Dictionary<TVertex,int>(this.VisitedGraph.VertexCount);
            // Single-circle mode skips the connectivity search. One component holds all vertices,
            // even disconnected ones, so the component pass later receives a single group.
            if (this.mCircularLayoutSettings.UseSingleCircle)
            {
                componentCount = 1;
                // Assign all vertices to one component: index = 0.
                foreach (TVertex _Vertex in this.VisitedGraph.Vertices)
                {
                    _ComponentMap[_Vertex] = 0;
                }

            }
            else
            {
                ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> _ConnectedComponents = new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(
                    this.VisitedGraph, _ComponentMap, this.GetCancellationToken());
                _ConnectedComponents.Compute();
                // DoCircularLayout loops i from 0 to this count minus one, so the indices written
                // into the map are expected to lie in that range.
                componentCount = _ConnectedComponents.ComponentCount;
            }
            return _ComponentMap;
        }
        private void
        DoCircularLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            List<UGraph<TVertex, TEdge>> _ComponentList = this.BuildComponentList(componentMap, componentCount);
            UGraph<TVertex, TEdge> _Component;
            List<TVertex> _VertexSelection;
            for (int i = 0; i < componentCount; i++)
            {
                _Component = _ComponentList[i];
                _VertexSelection = this.GetComponentVertexSelection(i, componentMap);
                CircularLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge> _CircularLayout =
                    new CircularLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge>(_Component, this.VisitedLayout, this.VertexComparer, this.GetCancellationToken());
                _CircularLayout.MinimumSeparation = this.mCircularLayoutSettings.MinimumSeparation;
                _CircularLayout.UseCentralVertex = this.mCircularLayoutSettings.UseCentralVertex;
                _CircularLayout.UseDoubleRings = this.mCircularLayoutSettings.UseDoubleRings;
                _CircularLayout.UseStructuralOrdering = this.mCircularLayoutSettings.UseStructuralOrdering;
                // The flag is reset after the setting is copied, so a component gets a centre only
                // when the setting is on and the component holds at least one selected vertex. The
                // first selected vertex of that component, in SelectedVertices order, becomes the
                // centre.
                _CircularLayout.UseCentralVertex = false;
                if (this.mCircularLayoutSettings.UseCentralVertex && _VertexSelection.Count > 0)
                {
                    _CircularLayout.CentralVertex = _VertexSelection[0];
                    _CircularLayout.UseCentralVertex = true;
                }
                _CircularLayout.Compute();
            }
        }
        private List<UGraph<TVertex, TEdge>>
        BuildComponentList(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            UGraphFactory<TVertex, TEdge> _ComponentFactory = new UGraphFactory<TVertex, TEdge>();
            // DoCircularLayout reads entry i as the subgraph of component i and lays it out as a
            // graph of its own.
            return AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge, UGraph<TVertex, TEdge>>(
                this.VisitedGraph, componentMap, _ComponentFactory);
        }

        private void DoComponentLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            // No vertex class map is passed here, unlike in ComponentLayoutController. Every
            // component setting is copied onto the algorithm before Compute.
            new ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>(this.VisitedGraph, this.VisitedLayout, componentMap, null, this.VertexComparer, this.GetCancellationToken())
            {
                AspectRatio = this.mComponentLayoutSettings.AspectRatio,
                ComponentSeparation = this.mComponentLayoutSettings.ComponentSeparation,
                Origin = this.mComponentLayoutSettings.Origin,
                SingleRow = this.mComponentLayoutSettings.SingleRow,
                OrderByHeight = this.mComponentLayoutSettings.OrderByHeight,
                SubRowPacking = this.mComponentLayoutSettings.SubRowPacking,
                SingletonLayout = this.mComponentLayoutSettings.SingletonLayout
            }.
            Compute();
            // The whole layout is flipped only after both passes, so both compute in unflipped
            // coordinates.
            if (this.VerticalInversionRequired)
            {
                this.VisitedLayout.InvertY();
            }
        }

    }
}
