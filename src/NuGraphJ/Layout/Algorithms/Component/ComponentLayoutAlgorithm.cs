/*
 * Lays out a graph's pieces side by side, where each vertex's piece index comes from a
 * caller-supplied map. BuildComponentList groups the vertices and edges into one Component
 * subgraph per index, and each Component keeps a bounding box taken from the shared Layout. The
 * pieces are split into multi-vertex primaries and singletons and sorted. InternalCompute then
 * picks one of four packings: single row, singleton border, singleton baseline or standard tiling.
 * Each packing produces a ComponentMapping, which ApplyMapping turns into translations of the
 * Layout relative to Origin. All settings are read when the computation runs, so they must be set
 * before it starts.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper;


namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component
{
    //>-------------------------------------------------------------------------
    public sealed class ComponentLayoutAlgorithm<TGraph, TVertex, TEdge> :
            LayoutAlgorithmBase<TGraph, TVertex, TEdge>
            where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
    {
        //>---------------------------------------------------------------------
        public ComponentLayoutAlgorithm(TGraph visitedGraph,
                                  Layout<TVertex, TEdge> visitedLayout,
                                  IDictionary<TVertex, int> vertexComponent,
                                  IDictionary<TVertex, int> vertexClass,
                                  IComparer<TVertex> vertexComparer) :
                this(visitedGraph, visitedLayout, vertexComponent, vertexClass, vertexComparer,
                     NgCancellationToken.None)
        {
        }
        //>---------------------------------------------------------------------
        public ComponentLayoutAlgorithm(TGraph visitedGraph,
                                  Layout<TVertex, TEdge> visitedLayout,
                                  IDictionary<TVertex, int> vertexComponent,
                                  IDictionary<TVertex, int> vertexClass,
                                  IComparer<TVertex> vertexComparer,
                                  NgCancellationToken cancelToken) :
                base(visitedGraph, visitedLayout, cancelToken)
        {
            // BuildComponentList looks up every graph vertex and every edge's Vertex1 in this map
            // and uses the value as a list index. The map therefore needs an entry for each
            // vertex, with values of zero or more.
            mVertexComponent = vertexComponent;
            mVertexClass = vertexClass;
            // Breaks ties between otherwise equal pieces, and orders singletons by their one
            // vertex.
            mVertexComparer = vertexComparer;
        }


#region  exposed members

        //>---------------------------------------------------------------------
        public NgPoint Origin
        {
            get { return mOrigin; }
            set { mOrigin = value; }
        }

        //>---------------------------------------------------------------------
        public double ComponentSeparation
        {
            get { return mComponentSeparation; }
            set { mComponentSeparation = value; }
        }

        //>---------------------------------------------------------------------
        public double Margin
        {
            // Half the separation becomes each component's padding on every side. With the default
            // of 40, a component 100 wide reports a Width of 140, so two padded tiles placed edge
            // to edge leave 40 between their boxes.
            get { return mComponentSeparation/2; }
        }

        //>---------------------------------------------------------------------
        public bool OrderByHeight
        {
            // When true, both the primary and the singleton lists are sorted by descending padded
            // height instead of by vertex and edge counts.
            get { return mOrderByHeight; }
            set { mOrderByHeight = value; }
        }

        //>---------------------------------------------------------------------
        public bool SubRowPacking
        {
            // Forwarded unchanged to the row mappers used by the standard, border and baseline
            // packings.
            get { return mSubRowPacking; }
            set { mSubRowPacking = value; }
        }

        //>---------------------------------------------------------------------
        public bool SingleRow
        {
            // Takes precedence over SingletonLayout: the single-row path ignores the
            // primary/singleton split entirely.
            get { return mSingleRow; }
            set { mSingleRow = value; }
        }

        //>---------------------------------------------------------------------
        public SingletonLayoutEnum SingletonLayout
        {
            // Only takes effect when there is at least one primary and at least one singleton;
            // otherwise the standard tiling is used.
            get { return mSingletonLayout; }
            set { mSingletonLayout = value; }
        }

        //>---------------------------------------------------------------------
        public double AspectRatio
        {
            // Passed to the tiling mappers and to the baseline width search; the single-row
            // packing does not read it.
            get { return mAspectRatio; }
            set { mAspectRatio = value; }
        }

#endregion

#region  overloaded members

        //>---------------------------------------------------------------------
        protected override void InternalCompute()
        {
            // One Component is created for each index from zero up to the largest index in the
            // map.
            List<Component>  componentList = BuildComponentList(mVertexComponent);

            // A graph with no vertices yields an empty list, and the layout is left untouched.
            if ( componentList.Count == 0 )
                return;

            List<Component>  primaryComponents;
            List<Component>  singletonComponents;

            // The sort runs even when SingleRow is set, but that path re-sorts the unsorted
            // componentList by count on its own.
            List<Component>  sortedComponents = ExtractSortedComponentLists(componentList,
                                                                            out primaryComponents,
                                                                            out singletonComponents);
            if ( mSingleRow )
            {
                DoSingleRowLayout(componentList);
            }
            else
            {
                // Both sets must be non-empty for the two special singleton packings. For example,
                // a graph made only of isolated vertices has no primaries, so it falls through to
                // DoStandardLayout.
                bool  twoSetsPacking = primaryComponents.Count != 0 && singletonComponents.Count != 0;

                if ( twoSetsPacking && mSingletonLayout == SingletonLayoutEnum.Border )
                {
                    DoSingletonBorderLayout(primaryComponents, singletonComponents);
                }
                else if ( twoSetsPacking && mSingletonLayout == SingletonLayoutEnum.Baseline )
                {
                    DoSingletonBaselineLayout(primaryComponents, singletonComponents);
                }
                else
                {
                    // sortedComponents holds the primaries first, then the singletons, each group
                    // in its own sort order.
                    DoStandardLayout(sortedComponents);
                }
            }
        }

#endregion

#region  internal members

        //>---------------------------------------------------------------------
        private void  DoSingleRowLayout(List<Component>  componentList)
        {
            // Orders by descending vertex count, then descending edge count. Singletons that are
            // still tied are ordered by the vertex comparer.
            var  cmpr = new ComponentComparer(mVertexComparer, ComponentCompareType.CompareByCount);
            NgList.Sort(componentList, cmpr);

            // A List<Component> cannot be passed where a List<IComponentInfo> is expected, because
            // generic lists are invariant, so the items are copied into a new list.
            var  listOfComponentInfo = new List<IComponentInfo>(componentList.Count);

            foreach ( Component  component in componentList )
                listOfComponentInfo.Add(component);

            var  factory = new ComponentMappingFactory();
            var  mapper = new MapperHorizontalOnly<ComponentMapping>(factory);

            // The mapper arranges the padded tiles horizontally only, in the order of the list.
            ComponentMapping  mapping = mapper.Mapping(listOfComponentInfo);

            ApplyMapping(mapping);
        }

        //>---------------------------------------------------------------------
        private void  DoSingletonBorderLayout(List<Component>  primaryComponents,List<Component>  singletonComponents)
        {
            // The helper packs the primaries first, then packs the singletons around a placeholder
            // the size of that result.
            var  helper = new SingletonBorderLayoutHelper(primaryComponents, singletonComponents,
                                                          mAspectRatio, mSubRowPacking);
            ComponentMapping  mapping = helper.Run();

            ApplyMapping(mapping);
        }

        //>---------------------------------------------------------------------
        private void  DoSingletonBaselineLayout(List<Component>  primaryComponents,List<Component>  singletonComponents)
        {
            // The helper searches for a shared width at which the singletons, packed beneath the
            // primaries, match the desired aspect ratio.
            var  helper = new SingletonBaselineLayoutHelper(primaryComponents, singletonComponents,
                                                            mAspectRatio, mSubRowPacking);
            ComponentMapping  mapping = helper.Run();

            ApplyMapping(mapping);
        }

        //>---------------------------------------------------------------------
        private void  DoStandardLayout(List<Component>  sortedComponents)
        {
            var  listOfComponentInfo = new List<IComponentInfo>(sortedComponents.Count);

            foreach ( Component  component in sortedComponents )
                listOfComponentInfo.Add(component);

            var  factory = new ComponentMappingFactory();
            // The padded tiles are packed into rows, aiming for mAspectRatio, in the order
            // primaries then singletons.
            var  mapper = new MapperOptimalTileToRows<ComponentMapping>(mAspectRatio, mSubRowPacking, factory);

            ComponentMapping  mapping = mapper.Mapping(listOfComponentInfo);

            ApplyMapping(mapping);
        }

        //>---------------------------------------------------------------------
        private void  ApplyMapping(IComponentMapping  mapping)
        {
            // Mapped positions are relative to the mapping, so Origin is added before each
            // component is moved.
            foreach ( IMappedComponentInfo  cmpinfo in mapping.MappedComponents )
            {
                // For example, with Origin (100,50), mapped (30,0) and a bounding box whose Left
                // is 5 and Top is 12, the target is (130,50). The component is then translated by
                // (125,38).
                double  x = mOrigin.X + cmpinfo.X;
                double  y = mOrigin.Y + cmpinfo.Y;

                // Entries whose info is not a Component, such as a DummyComponent placeholder, are
                // skipped, so only real graph pieces move.
                if ( cmpinfo.ComponentInfo is Component )
                {
                    var  cmpnent = (Component)cmpinfo.ComponentInfo;

                    double  oldX = cmpnent.BoundingBox.Left;
                    double  oldY = cmpnent.BoundingBox.Top;

                    // Translate moves the vertices and edges in the shared Layout and shifts the
                    // cached box by the same amount. This keeps BoundingBox consistent with where
                    // the component now sits.
                    cmpnent.Translate(x-oldX, y-oldY);
                }
            }
        }

        //>---------------------------------------------------------------------
        private List<Component>  BuildComponentList(IDictionary<TVertex, int>  vertexComponent)
        {
            // The first pass finds the largest index plus one. For indices {0, 2}, this creates 3
            // Components, and the one at index 1 stays empty.
            int  numComponents = 0;

            foreach ( TVertex  vertex in VisitedGraph.Vertices )
            {
                int  component = vertexComponent[vertex];

                numComponents = Math.Max(numComponents, component+1);
            }

            var  componentList = new List<Component>(numComponents);

            for ( int  i=0; i<numComponents; ++i )
                componentList.Add(new Component(VisitedGraph, VisitedLayout, Margin));

            foreach ( TVertex  vertex in VisitedGraph.Vertices )
            {
                int  component = vertexComponent[vertex];

                // Each AddVertex also grows that component's bounding box by the vertex's box in
                // the layout.
                componentList[component].AddVertex(vertex);
            }

            foreach ( TEdge  edge in VisitedGraph.Edges )
            {
                // Each edge goes to the component of its Vertex1, so both ends are expected to
                // share the same index.
                TVertex  vertex = edge.Vertex1;
                int      component = vertexComponent[vertex];

                componentList[component].AddEdge(edge);
            }

            return componentList;
        }

        //>---------------------------------------------------------------------
        private List<Component>  ExtractSortedComponentLists(List<Component>  componentList,
                                                             out List<Component>  primaryComponents,
                                                             out List<Component>  singletonComponents)
        {
            primaryComponents   = new List<Component>();
            singletonComponents = new List<Component>();

            foreach ( Component  cmpnent in componentList )
            {
                // Only pieces with two or more vertices count as primaries. A piece with zero or
                // one vertex goes to the singleton list.
                if ( cmpnent.VertexCount > 1 )
                    primaryComponents.Add(cmpnent);
                else
                    singletonComponents.Add(cmpnent);
            }

            // Primaries are ordered by height (with count as tie-break) or by count alone.
            if ( mOrderByHeight )
            {
                var  cmpr = new ComponentComparer(mVertexComparer, ComponentCompareType.CompareByHeight);
                NgList.Sort(primaryComponents, cmpr);
            }
            else
            {
                var  cmpr = new ComponentComparer(mVertexComparer, ComponentCompareType.CompareByCount);
                NgList.Sort(primaryComponents, cmpr);
            }

            if ( mOrderByHeight )
            {
                var  cmpr = new ComponentComparer(mVertexComparer, ComponentCompareType.CompareByHeight);
                NgList.Sort(singletonComponents, cmpr);
            }
            else
            {
                // Without height ordering, singletons are ordered purely by the vertex comparer
                // applied to their single vertex.
                var  cmpr = new ComponentComparer(mVertexComparer, ComponentCompareType.CompareAsSingleton);
                NgList.Sort(singletonComponents, cmpr);
            }

            // Primaries come before singletons, so the standard tiling receives the larger pieces
            // first.
            var  sortedList = new List<Component>(componentList.Count);
            NgList.AddRange(sortedList, primaryComponents);
            NgList.AddRange(sortedList, singletonComponents);

            return sortedList;
        }

#endregion

#region  nested types

        //>---------------------------------------------------------------------
        private class Component : VertexAndEdgeListGraph<TVertex, TEdge>, IComponentInfo
        {
            //>-----------------------------------------------------------------
            public Component(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout,
                             double margin)
            {
                // The box starts empty and grows by union as vertices and edges are added, so it
                // always covers every added element.
                mVisitedGraph   = visitedGraph;
                mVisitedLayout  = visitedLayout;

                mBoundingBox    = NgRect.Empty;
                mMargin         = margin;
            }

            //>---------------------------------------------------------------------
            public override bool  AddVertex(TVertex v)
            {
                // The box is only enlarged when the base graph accepts the vertex; a vertex that
                // is rejected leaves it unchanged.
                bool  added = base.AddVertex(v);

                if ( added )
                    mBoundingBox.Union(mVisitedLayout.BoundingBox(v));

                return added;
            }

            //>---------------------------------------------------------------------
            public override bool  AddEdge(TEdge e)
            {
                bool  added = base.AddEdge(e);

                // An edge's own layout box is included too, so a routed edge extending beyond its
                // endpoints is still enclosed.
                if ( added )
                    mBoundingBox.Union(mVisitedLayout.BoundingBox(e));

                return added;
            }

            //>---------------------------------------------------------------------
            public void  Translate(double x, double y)
            {
                // One vector is applied both to the layout and to the cached box, so the box is
                // never recomputed after a move.
                var  vec = new NgVector(x, y);

                mVisitedLayout.Translate(this.Vertices, this.Edges, vec);
                mBoundingBox.Offset(vec);
            }

#region  exposed members
            //>---------------------------------------------------------------------
            public NgRect  RecalculateBoundingBox()
            {
                // Rebuilds the box from the layout's current geometry of this piece, replacing the
                // incrementally grown one.
                mBoundingBox = mVisitedLayout.BoundingBox(this.Vertices, this.Edges);

                return mBoundingBox;
            }

            public double    Margin
            {
                get { return mMargin; }
            }

            public NgRect    BoundingBox
            {
                get { return mBoundingBox; }
            }

            public double    Width
            {
                // The padding is added on both sides. A box 100 wide with a margin of 20 reports
                // 140.
                get { return mBoundingBox.Width + 2*mMargin; }
            }

            public double    Height
            {
                get { return mBoundingBox.Height + 2*mMargin;  }
            }
#endregion

#region  member variables
            private TGraph    mVisitedGraph;
            private Layout<TVertex, TEdge>
                              mVisitedLayout;

            private NgRect    mBoundingBox;
            private double    mMargin;
#endregion
        }

        //>---------------------------------------------------------------------
        private enum  ComponentCompareType { CompareByCount, CompareByHeight, CompareAsSingleton }

        //>---------------------------------------------------------------------
        private class ComponentComparer : IComparer<Component>
        {
            public ComponentComparer(IComparer<TVertex>  vertexComparer,
                                     ComponentCompareType  compareType)
            {
                mVertexComparer = vertexComparer;
                mCompareType = compareType;
            }

            /// <summary>
            /// Dispatches on the compare type chosen at construction; a type not listed leaves the
            /// result at 0.
            /// </summary>
            public int  Compare(Component comp1, Component comp2)
            {
                int  cmpval = 0;

                // Any exception raised while comparing, for example by the vertex comparer, makes
                // the pair compare as equal instead of propagating out of the sort.
                try
                {
                    if ( mCompareType == ComponentCompareType.CompareByCount )
                        cmpval = CompareComponentCounts(comp1, comp2);
                    else if ( mCompareType == ComponentCompareType.CompareByHeight )
                        cmpval = CompareComponentHeights(comp1, comp2);
                    else if ( mCompareType == ComponentCompareType.CompareAsSingleton )
                        cmpval = CompareSingletonComponents(comp1, comp2);
                }
                catch ( Exception  ex )
                {
                    string  msg = ex.Message;
                    cmpval = 0;
                }

                return cmpval;
            }

            private int  CompareComponentCounts(Component comp1, Component comp2)
            {
                // Subtracting in the order comp2 minus comp1 sorts larger pieces first. For
                // example, 3 against 5 vertices gives 2, which places comp1 after comp2.
                int  cmp = comp2.VertexCount - comp1.VertexCount;

                if ( cmp == 0 )
                    cmp = comp2.EdgeCount - comp1.EdgeCount;

                // The vertex-comparer tie-break is only reached when both pieces have one vertex.
                // Because the vertex counts are already equal here, it is enough to check comp1.
                if ( cmp == 0 && comp1.VertexCount == 1 )
                    cmp = CompareSingletonComponents(comp1, comp2);

                return  cmp;
            }

            private int  CompareComponentHeights(Component comp1, Component comp2)
            {
                    //   descending order
                int  cmp = Math.Sign(comp2.Height - comp1.Height);

                // Math.Sign turns the double height difference into -1, 0 or 1. Equal heights fall
                // back to the count ordering.
                if ( cmp == 0 )
                    cmp = CompareComponentCounts(comp1, comp2);

                return  cmp;
            }

            private int  CompareSingletonComponents(Component comp1, Component comp2)
            {
                // For a singleton this is its only vertex, so the order follows the caller's
                // vertex comparer.
                TVertex  v1 = NgCollectionUtilities.FindFirst(comp1.Vertices);
                TVertex  v2 = NgCollectionUtilities.FindFirst(comp2.Vertices);

                int  cmp = mVertexComparer.Compare(v1, v2);

                return cmp;
            }

            //>-----------------------------------------------------------------
            private ComponentCompareType
                               mCompareType;
            private IComparer<TVertex>
                               mVertexComparer;
        }

        //>---------------------------------------------------------------------
        private class DummyComponent : IComponentInfo
        {
            /// <summary>
            /// A zero-size placeholder. Its Area of 0 keeps it out of PackComponentList's tile
            /// list.
            /// </summary>
            public DummyComponent()
            {
                mWidth   = 0;
                mHeight  = 0;
            }

            /// <summary>
            /// Reserves a rectangle of the given size among the tiles, so other pieces are packed
            /// around it.
            /// </summary>
            public DummyComponent(double width, double height)
            {
                mWidth   = width;
                mHeight  = height;
            }

            public double  Width
            {
                get { return mWidth; }
            }

            public double  Height
            {
                get { return mHeight; }
            }

            public double  Area
            {
                // PackComponentList adds the placeholder only when this product is positive; a
                // zero width or height drops it.
                get { return mWidth*mHeight; }
            }

                //   member variables
            private double   mWidth;
            private double   mHeight;
        }

        //>---------------------------------------------------------------------
        private class SingletonBorderLayoutHelper
        {
                //   construction
            public SingletonBorderLayoutHelper(List<Component>  primaryComponents,
                                               List<Component>  singletonComponents,
                                               double           desiredAspectRatio,
                                               bool             subRowPacking)
            {
                mPrimaryComponents   = primaryComponents;
                mSingletonComponents = singletonComponents;
                mDesiredAspectRatio  = desiredAspectRatio;
                mSubRowPacking       = subRowPacking;
            }

                //   public members
            public ComponentMapping  Run()
            {
                // The first pass uses a zero-area placeholder, so the primaries are packed on
                // their own.
                var  dummyComponent = new DummyComponent();
                ComponentMapping  mapping = PackComponentList(dummyComponent, mPrimaryComponents);

                // The placeholder takes the full size of the primary packing, so the singletons
                // are then tiled around one block that stands for it.
                dummyComponent = new DummyComponent(mapping.Width, mapping.Height);

                ComponentMapping  bottomMapping = PackComponentList(dummyComponent, mSingletonComponents);

                // Only real singletons are copied into the primary mapping; the placeholder's
                // entry is not copied. Their X and Y are kept as placed in the second packing.
                foreach ( IMappedComponentInfo  mapinfo in bottomMapping.MappedComponents )
                {
                    object   cmpinfo = mapinfo.ComponentInfo;

                    if ( cmpinfo is Component )
                    {
                        mapping.AddMappedComponent(new MappedComponentInfo(mapinfo.X, mapinfo.Y,
                                                                           mapinfo.ComponentInfo));
                    }
                }

                return mapping;
            }

                //   non-public members
            private ComponentMapping  PackComponentList(DummyComponent  dummyComponent,
                                                        List<Component>  componentList)
            {
                // An empty list returns an empty mapping without calling the mapper.
                if ( componentList.Count == 0 )
                    return new ComponentMapping();

                var  listOfComponentInfo = new List<IComponentInfo>(componentList.Count);

                // The placeholder goes first in the tile list, ahead of the components.
                if ( dummyComponent.Area > 0 )
                    listOfComponentInfo.Add(dummyComponent);

                foreach ( Component  component in componentList )
                    listOfComponentInfo.Add(component);

                var  factory = new ComponentMappingFactory();
                var  mapper = new MapperOptimalTileToRows<ComponentMapping>(mDesiredAspectRatio,
                                                                            mSubRowPacking, factory);
                ComponentMapping  mapping = mapper.Mapping(listOfComponentInfo);

                return mapping;
            }

                //   member variables
            private List<Component>  mPrimaryComponents;
            private List<Component>  mSingletonComponents;
            private double           mDesiredAspectRatio;
            private bool             mSubRowPacking;
        }

        //>---------------------------------------------------------------------
        private class SingletonBaselineLayoutHelper
        {
                //   construction
            public SingletonBaselineLayoutHelper(List<Component>  primaryComponents,
                                                 List<Component>  singletonComponents,
                                                 double           desiredAspectRatio,
                                                 bool             subRowPacking)
            {
                mPrimaryComponents   = primaryComponents;
                mSingletonComponents = singletonComponents;
                mDesiredAspectRatio  = desiredAspectRatio;
                mSubRowPacking       = subRowPacking;
            }

                //   public members
            public ComponentMapping  Run()
            {
                    //   determine width parameters
                double  minPrimaryTileWidth, maxPrimaryTileWidth;
                double  totalPrimaryTileWidth;

                // The width figures use the padded widths, so margins are included in every bound.
                GetWidthInfo(mPrimaryComponents, out minPrimaryTileWidth,
                             out maxPrimaryTileWidth, out totalPrimaryTileWidth);

                double  minSingletonTileWidth, maxSingletonTileWidth;
                double  totalSingletonTileWidth;

                GetWidthInfo(mSingletonComponents, out minSingletonTileWidth,
                             out maxSingletonTileWidth, out totalSingletonTileWidth);

                // The widest single tile in either set. No row can be narrower than the tile it
                // must hold.
                double  maxTileWidth = Math.Max(maxPrimaryTileWidth, maxSingletonTileWidth);
                // The larger of the two row sums, which is the width of laying out the bigger set
                // in a single row.
                double  totalWidth   = Math.Max(totalPrimaryTileWidth, totalSingletonTileWidth);

                // Half the narrowest tile of either set. Both lists are non-empty on this path, so
                // neither minimum is still double.MaxValue.
                double  minTileWidth = 0.5 * Math.Min(minPrimaryTileWidth, minSingletonTileWidth);

                // The adjuster calls back into GetFixedWidthMapping with each candidate width it
                // tries.
                var  fwmapping = new FixedWidthMapping<ComponentMapping>(GetFixedWidthMapping);

                // The adjuster receives the callback, the desired ratio and the width figures
                // above; the returned mapping is the one it settles on.
                var  search = new BisectionWidthAdjuster<ComponentMapping>(fwmapping, mDesiredAspectRatio,
                                                                           maxTileWidth, totalWidth,
                                                                           minTileWidth, 0.01, 22);

                ComponentMapping  mapping = search.Compute();

                return mapping;
            }

                //   non-public members
            private void  GetWidthInfo(List<Component>  componentList,
                                       out double  minWidth, out double maxWidth, out double totalWidth)
            {
                    //   determine width parameters
                minWidth = double.MaxValue;
                // All three figures are accumulated in one pass. For padded widths 40 and 60, the
                // result is a minimum of 40, a maximum of 60 and a total of 100.
                maxWidth = 0;
                totalWidth = 0;

                foreach ( Component  component in componentList )
                {
                    totalWidth += component.Width;
                    maxWidth    = Math.Max(maxWidth, component.Width);
                    minWidth    = Math.Min(minWidth, component.Width);
                }
            }

            private ComponentMapping  GetFixedWidthMapping(double width)
            {
                // Both sets are packed with the same width, so their rows share a common right
                // edge limit.
                ComponentMapping  primaryMap = GetFixedWidthMapping(mPrimaryComponents, width);
                ComponentMapping  singletonMap = GetFixedWidthMapping(mSingletonComponents, width);

                // The singletons are pushed down by the primary block's height. For example, a
                // primary mapping 200 tall puts a singleton mapped at Y 10 at Y 210.
                double  yoff = primaryMap.Height;

                foreach ( IMappedComponentInfo  compinfo in singletonMap.MappedComponents )
                {
                    primaryMap.AddMappedComponent(new MappedComponentInfo(compinfo.X, compinfo.Y+yoff,
                                                                          compinfo.ComponentInfo));
                }

                return primaryMap;
            }

            private ComponentMapping  GetFixedWidthMapping(List<Component>  componentList, double  width)
            {
                var  listOfComponentInfo = new List<IComponentInfo>(componentList.Count);

                foreach ( Component  component in componentList )
                    listOfComponentInfo.Add(component);

                var  factory = new ComponentMappingFactory();
                // At the fixed width, the tiles are packed into rows, with sub-rows controlled by
                // mSubRowPacking.
                var  mapper = new MapperFixedWidthTileToSubRows<ComponentMapping>(width,
                                                                                  mSubRowPacking, factory);
                ComponentMapping  mapping = mapper.Mapping(listOfComponentInfo);

                return mapping;
            }

                //   member variables
            private List<Component>  mPrimaryComponents;
            private List<Component>  mSingletonComponents;
            private double           mDesiredAspectRatio;
            private bool             mSubRowPacking;
        }

#endregion

#region  member variables
        private NgPoint   mOrigin             = new NgPoint(0.0, 0.0);
        /// <summary>
        /// The default of 40 gives each component a margin of 20.
        /// </summary>
        private double    mComponentSeparation = 40;
        private bool      mOrderByHeight      = false;
        private bool      mSubRowPacking      = false;
        private bool      mSingleRow          = false;
        private SingletonLayoutEnum
                          mSingletonLayout    = SingletonLayoutEnum.Standard;
        private double    mAspectRatio        = 1.0;

        private IDictionary<TVertex, int>
                          mVertexComponent;		//   Component membership of a given vertex
        private IDictionary<TVertex, int>
                          mVertexClass;
        /// <summary>
        /// Shared by every ComponentComparer created during the computation.
        /// </summary>
        private IComparer<TVertex>
                          mVertexComparer;
#endregion

    }
}
