/*
 * Lays out each connected component of a graph as a hierarchy and then packs the components
 * together. InternalCompute labels vertices by component, runs one hierarchy algorithm per
 * component subgraph, and then runs a single ComponentLayoutAlgorithm over the whole graph. The
 * component map is shared by these steps, and all of them write into VisitedLayout. The ClassicANB
 * setting chooses between AnbHierarchyLayoutAlgorithm and HierarchyLayoutAlgorithm, and each one
 * receives the component's selected vertices. Vertical inversion, if the base class requires it,
 * is applied after the packing pass.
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
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;
using i2.Notebook.NuGraphJ.Layout.Enums;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Hierarchy
{
    public class HierarchyLayoutController<TGraph, TVertex, TEdge> : LayoutController<TGraph, TVertex, TEdge>
      where TGraph : IVertexListGraph<TVertex, TEdge>,
                     IEdgeListGraph<TVertex, TEdge>,
                     IUndirectedAdjacencyListGraph<TVertex, TEdge>
      where TEdge : IEdge<TVertex>
      where TVertex : class
    {
        /// <summary>
        /// Built in the constructor and read once per component by DoHierarchyLayout. ClassicANB
        /// decides which algorithm runs and which of the other options reach it.
        /// </summary>
        private HierarchyLayoutSettings mHierarchyLayoutSettings;
        /// <summary>
        /// Read only by DoComponentLayout, which forwards seven of its properties to the packing
        /// algorithm.
        /// </summary>
        private ComponentLayoutSettings mComponentLayoutSettings;
        public HierarchyLayoutController(TGraph visitedGraph, 
                                        Layout<TVertex, TEdge> visitedLayout,
                                        IComparer<TVertex> vertexComparer, 
                                        List<TVertex> selectedVertices,
                                        HierarchyLayoutSettings hierarchyLayoutSettings,
                                        ComponentLayoutSettings componentLayoutSettings,
                                        NgCancellationToken cancelToken)
            : base(visitedGraph, 
                   visitedLayout,
                   vertexComparer,
                   selectedVertices,
                   null,
                   cancelToken)
        {
            // Both settings are rebuilt as new objects from the arguments. The hierarchy copy
            // constructor copies all nine fields, so later changes to the caller's object are not
            // seen here.
            mHierarchyLayoutSettings = new HierarchyLayoutSettings(hierarchyLayoutSettings);
            mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
        }

        /// <summary>
        /// The per-component hierarchy pass must write its positions into VisitedLayout before
        /// DoComponentLayout packs the components and applies any Y inversion. Both steps take the
        /// same componentMap.
        /// </summary>
        protected override void InternalCompute()
        {
            int componentCount = 0;
            Dictionary<TVertex, int> componentMap = FindConnectedComponents(out componentCount);
            DoHierarchyLayout(componentMap, componentCount);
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
            // This count bounds the index loop in DoHierarchyLayout over componentList.
            componentCount = cc.ComponentCount;
            return componentMap;
        }

        private void DoHierarchyLayout(Dictionary<TVertex, int> componentMap, int componentCount)
        {
            List<UGraph<TVertex, TEdge>> componentList = BuildComponentList(componentMap, 
                                                                            componentCount);

            // Each component is laid out on its own subgraph, while all of them write into the
            // shared VisitedLayout.
            for (int component = 0; component < componentCount; ++component)
            {
                UGraph<TVertex, TEdge> visitGraph = componentList[component];
                List<TVertex> vertexSelection = GetComponentVertexSelection(component, 
                                                                            componentMap);

                // The flag is fixed for the whole run, so every component goes through the same
                // branch.
                if (mHierarchyLayoutSettings.ClassicANB)
                {
                    // This branch reads only LayerSeparation, VertexSeparation, LayoutOrientation
                    // and InsertCorners. LayerJustification, GroupSiblings, ReduceCrossings and
                    // BendFlatEdges have no effect while ClassicANB is on.
                    AnbHierarchyLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge> algorithm = new AnbHierarchyLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge>(visitGraph, VisitedLayout, vertexSelection, VertexComparer, GetCancellationToken());
                    algorithm.LayerSeparation = mHierarchyLayoutSettings.LayerSeparation;
                    algorithm.VertexSeparation = mHierarchyLayoutSettings.VertexSeparation;
                    // Orientation is reduced to a flag. LeftToRight and RightToLeft both give
                    // true, so this branch does not tell them apart; any other value, such as the
                    // default TopToBottom, gives false.
                    algorithm.LayoutHorizontally = mHierarchyLayoutSettings.LayoutOrientation == LayoutOrientationEnum.LeftToRight
                                                 || mHierarchyLayoutSettings.LayoutOrientation == LayoutOrientationEnum.RightToLeft;
                    algorithm.InsertCorners = mHierarchyLayoutSettings.InsertCorners;
                    algorithm.Compute();
                }
                else
                {
                    // Receives the full orientation and all eight options other than ClassicANB.
                    HierarchyLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge> algorithm = new HierarchyLayoutAlgorithm<UGraph<TVertex, TEdge>, TVertex, TEdge>(visitGraph, VisitedLayout, vertexSelection, VertexComparer, GetCancellationToken());
                    algorithm.LayerSeparation = mHierarchyLayoutSettings.LayerSeparation;
                    algorithm.VertexSeparation = mHierarchyLayoutSettings.VertexSeparation;
                    algorithm.LayoutOrientation = mHierarchyLayoutSettings.LayoutOrientation;
                    algorithm.LayerJustification = mHierarchyLayoutSettings.LayerJustification;
                    algorithm.InsertCorners = mHierarchyLayoutSettings.InsertCorners;
                    algorithm.GroupSiblings = mHierarchyLayoutSettings.GroupSiblings;
                    algorithm.ReduceCrossings = mHierarchyLayoutSettings.ReduceCrossings;
                    algorithm.BendFlatEdges = mHierarchyLayoutSettings.BendFlatEdges;
                    algorithm.Compute();
                }
            }
        }

        /// <summary>
        /// Splits VisitedGraph into one UGraph per component through UGraphFactory.
        /// DoHierarchyLayout pairs position i of the returned list with component i of
        /// componentMap.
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
        /// Places the components of the whole graph relative to each other, using componentMap to
        /// tell them apart. The seven packing options come unchanged from the component settings.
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

            // Done after both passes, so the inversion applies once to the finished layout.
            if (VerticalInversionRequired)
            {
                VisitedLayout.InvertY();
            }
        }
    }
}
