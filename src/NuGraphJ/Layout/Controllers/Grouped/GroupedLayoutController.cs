/*
 * Lays out a graph one connected component at a time with the grouped layout algorithm, then packs
 * the laid-out components together. InternalCompute runs three steps in a fixed order: it labels
 * every vertex with a component index, runs a GroupedLayoutAlgorithm on a separate UGraph for each
 * component, and then runs one ComponentLayoutAlgorithm over the whole graph. The component map
 * from the first step feeds the other two, and every algorithm writes into the same VisitedLayout.
 * Vertical inversion, when the base class requires it, is applied once at the very end.
 */
using System.Collections;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;
using i2.Notebook.NuGraphJ.Layout.Enums;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Grouped;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Grouped
{
    public class GroupedLayoutController<TGraph, TVertex, TEdge> : LayoutController<TGraph, TVertex, TEdge>
      where TGraph : IVertexListGraph<TVertex, TEdge>,
                     IEdgeListGraph<TVertex, TEdge>,
                     IUndirectedAdjacencyListGraph<TVertex, TEdge>
      where TEdge : IEdge<TVertex>
      where TVertex : class
    {
        /// <summary>
        /// Built in the constructor and read only by DoGroupedLayout, which uses its
        /// MinimumSeparation, UseStructuralOrdering and UseCentralGroup.
        /// </summary>
        private GroupedLayoutSettings mGroupedLayoutSettings;
        /// <summary>
        /// Read only by DoComponentLayout, which passes seven of its properties unchanged to the
        /// packing algorithm.
        /// </summary>
        private ComponentLayoutSettings mComponentLayoutSettings;
        public GroupedLayoutController(TGraph visitedGraph, 
                                      Layout<TVertex, TEdge> visitedLayout,
                                      IComparer<TVertex> vertexComparer, 
                                      List<TVertex> selectedVertices,
                                      GroupedLayoutSettings groupedLayoutSettings,
                                      ComponentLayoutSettings componentLayoutSettings,
                                      NgCancellationToken cancelToken)
            : base(visitedGraph, 
                   visitedLayout,
                   vertexComparer,
                   selectedVertices,
                   null,
                   cancelToken)
        {
            // Both settings are rebuilt as new objects rather than stored by reference. The
            // grouped copy constructor copies each field, so later changes to the caller's grouped
            // settings are not seen by this controller.
            mGroupedLayoutSettings = new GroupedLayoutSettings(groupedLayoutSettings);
            mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
        }

        /// <summary>
        /// DoGroupedLayout runs before DoComponentLayout, so the positions for each component are
        /// already in VisitedLayout when the packing pass and the final Y inversion run.
        /// </summary>
        protected override void InternalCompute()
        {
            int componentCount = 0;
            Dictionary<TVertex, int> componentMap = FindConnectedComponents(out componentCount);
            DoGroupedLayout(componentMap, componentCount);
            DoComponentLayout(componentMap, componentCount);
        }

        private Dictionary<TVertex, int> FindConnectedComponents(out int componentCount)
        {
            // The dictionary is sized to the vertex count because the connected-components
            // algorithm fills it, keyed by vertex, with component indices.
            Dictionary<TVertex, int> componentMap = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cc = new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph,
                                                                                                                                componentMap,
                                                                                                                                GetCancellationToken());
            cc.Compute();
            // This count bounds the loop in DoGroupedLayout, which reads componentList[0] through
            // componentList[componentCount - 1].
            componentCount = cc.ComponentCount;
            return componentMap;
        }

        private void DoGroupedLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            List<UGraph<TVertex, TEdge>> componentList = BuildComponentList(componentMap, 
                                                                            componentCount);

            // Each component gets its own algorithm over its own subgraph, but all of them share
            // VisitedLayout, so the positions for every component collect in one layout.
            for (int component = 0; component < componentCount; ++component)
            {
                UGraph<TVertex, TEdge> visitGraph = componentList[component];
                List<TVertex> vertexSelection = GetComponentVertexSelection(component, 
                                                                            componentMap);

                GroupedLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge> algorithm = new GroupedLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge>(visitGraph, VisitedLayout, VertexComparer, GetCancellationToken());
                algorithm.MinimumSeparation = mGroupedLayoutSettings.MinimumSeparation;
                algorithm.UseStructuralOrdering = mGroupedLayoutSettings.UseStructuralOrdering;
                // Set explicitly rather than left to the algorithm's default; it becomes true only
                // in the branch below.
                algorithm.UseCentralVertex = false;
                
                // The first vertex of the component's selection becomes the centre. For example,
                // if the selection is [b, a], b is used. An empty selection leaves the component
                // without a central vertex even when UseCentralGroup is on.
                if (mGroupedLayoutSettings.UseCentralGroup && vertexSelection.Count > 0)
                {
                    algorithm.CentralVertex = vertexSelection[0];
                    algorithm.UseCentralVertex = true;
                }

                algorithm.Compute();
            }
        }

        /// <summary>
        /// Splits VisitedGraph into one UGraph per component using componentMap, with UGraphFactory
        /// creating each subgraph. DoGroupedLayout treats position i of the returned list as
        /// component i.
        /// </summary>
        private List<UGraph<TVertex, TEdge>> BuildComponentList(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            IGraphFactory<UGraph<TVertex, TEdge>, TVertex, TEdge> graphFactory = new UGraphFactory<TVertex, TEdge>();
            List<UGraph<TVertex, TEdge>> componentList = AlgorithmUtilities.ConnectedComponents(VisitedGraph,
                                                                                                componentMap,
                                                                                                graphFactory);

            return componentList;
        }

        /// <summary>
        /// Works on the whole VisitedGraph, not the subgraphs, and uses componentMap to tell the
        /// components apart when placing them.
        /// </summary>
        private void DoComponentLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            ComponentLayoutAlgorithm<TGraph, TVertex, TEdge> algorithm = new ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph, 
                                                                                                                              VisitedLayout, 
                                                                                                                              componentMap, 
                                                                                                                              null,
                                                                                                                              VertexComparer,
                                                                                                                              GetCancellationToken());
            algorithm.AspectRatio = mComponentLayoutSettings.AspectRatio;
            algorithm.ComponentSeparation = mComponentLayoutSettings.ComponentSeparation;
            algorithm.Origin = mComponentLayoutSettings.Origin;
            algorithm.SingleRow = mComponentLayoutSettings.SingleRow;
            algorithm.OrderByHeight = mComponentLayoutSettings.OrderByHeight;
            algorithm.SubRowPacking = mComponentLayoutSettings.SubRowPacking;
            algorithm.SingletonLayout = mComponentLayoutSettings.SingletonLayout;
            algorithm.Compute();

            // Flipping Y after both layout passes inverts the finished layout once.
            if (VerticalInversionRequired)
            {
                VisitedLayout.InvertY();
            }
        }
    }
}
