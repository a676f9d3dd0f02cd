/*
 * Places the connected components of a graph next to each other. InternalCompute finds the
 * components. When VerticalInversionRequired is set, it first flips each component separately. It
 * then runs ComponentLayoutAlgorithm with the component map and the optional vertex class map, and
 * finally flips the whole layout. Settings are copied at construction, and no vertex or edge
 * selection is passed to the base.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;

using i2.Notebook.NuGraphJ.Layout.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Component
{
    public class 
      ComponentLayoutController<TGraph, TVertex, TEdge> : 
      LayoutController<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class
        where TEdge : IEdge<TVertex>
    {
        private ComponentLayoutSettings mComponentLayoutSettings;
        /// <summary>
        /// An optional vertex-to-class map, handed unchanged to ComponentLayoutAlgorithm; it is
        /// null when the shorter constructor is used.
        /// </summary>
        private IDictionary<TVertex, int> mVertexClassMap;

        /// <summary>
        /// Chains to the full constructor with a null class map.
        /// </summary>
        public ComponentLayoutController(
            TGraph visitedGraph,
            Layout<TVertex, TEdge> visitedLayout,
            IComparer<TVertex> vertexComparer,
            ComponentLayoutSettings componentLayoutSettings,
            NgCancellationToken cancelToken
            )
            : this(visitedGraph, visitedLayout, vertexComparer, null, componentLayoutSettings, cancelToken)
        {
            this.mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
            this.mVertexClassMap = null;
        }
        public ComponentLayoutController(
            TGraph visitedGraph,
            Layout<TVertex, TEdge> visitedLayout,
            IComparer<TVertex> vertexComparer,
            IDictionary<TVertex, int> vertexClassMap,
            ComponentLayoutSettings componentLayoutSettings,
            NgCancellationToken cancelToken
            )
            : base(visitedGraph, visitedLayout, vertexComparer, null, null, cancelToken)
        {
            // Keeps the caller's class map by reference, so later edits to it are seen at Compute
            // time.
            this.mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
            this.mVertexClassMap = vertexClassMap;
        }

        protected override void InternalCompute()
        {
            int _ComponentCount;
            Dictionary<TVertex, int> _ComponentMap = this.FindConnectedComponents(out _ComponentCount);
            // The per-component flips happen before the packing pass, so ComponentLayoutAlgorithm
            // sees the flipped geometry. The flip of the whole layout comes after that pass.
            if (this.VerticalInversionRequired)
            {
                this.DoComponentInversion(_ComponentMap, _ComponentCount);
            }
            this.DoComponentLayout(_ComponentMap, _ComponentCount);
            if (this.VerticalInversionRequired)
            {
                this.VisitedLayout.InvertY();
            }
        }


        // Find the connected components of the visited graph.
        private Dictionary<TVertex, int> 
        FindConnectedComponents(out int componentCount)
        {
            // Unlike the circular controller there is no single-circle shortcut, so components
            // always come from the connectivity search. The map is sized to the vertex count up
            // front.
            Dictionary<TVertex, int> _ComponentMap = new Dictionary<TVertex,int>(this.VisitedGraph.VertexCount);
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> _ConnectedComponents = new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(
                this.VisitedGraph, _ComponentMap, this.GetCancellationToken());
            _ConnectedComponents.Compute();
            componentCount = _ConnectedComponents.ComponentCount;
            return _ComponentMap;
        }

        private void DoComponentInversion(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            // Makes one InvertY call per component, restricted to that component's vertices and
            // edges. Entry i of the list is taken as component i.
            List<VertexAndEdgeListGraph<TVertex, TEdge>> _ComponentList = this.BuildComponentList(componentMap, componentCount);
            VertexAndEdgeListGraph<TVertex, TEdge> _Component;
            for (int i = 0; i < componentCount; i++)
            {
                _Component = _ComponentList[i];
                this.VisitedLayout.InvertY(_Component.Vertices, _Component.Edges);
            }
        }

        private List<VertexAndEdgeListGraph<TVertex, TEdge>> BuildComponentList(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            // Builds vertex-and-edge subgraphs used here only to hand InvertY the members of each
            // component.
            VertexAndEdgeListGraphFactory<TVertex, TEdge> _ComponentFactory = new VertexAndEdgeListGraphFactory<TVertex, TEdge>(false);
            return AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge, VertexAndEdgeListGraph<TVertex, TEdge>>(
                this.VisitedGraph, componentMap, _ComponentFactory);
        }

        private void DoComponentLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            // The component map and class map are passed as they are, and every setting is copied
            // onto the algorithm before Compute.
            new ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>(this.VisitedGraph, this.VisitedLayout, componentMap, this.mVertexClassMap, this.VertexComparer, this.GetCancellationToken())
            {
                AspectRatio = this.mComponentLayoutSettings.AspectRatio,
                ComponentSeparation = this.mComponentLayoutSettings.ComponentSeparation,
                Origin = this.mComponentLayoutSettings.Origin,
                SingleRow = this.mComponentLayoutSettings.SingleRow,
                OrderByHeight = this.mComponentLayoutSettings.OrderByHeight,
                SubRowPacking = this.mComponentLayoutSettings.SubRowPacking,
                SingletonLayout = this.mComponentLayoutSettings.SingletonLayout
            }.Compute();
        }

    }
}
