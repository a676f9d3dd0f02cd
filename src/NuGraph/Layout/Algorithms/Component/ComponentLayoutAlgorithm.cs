/*
 * Groups a graph's vertices and edges by a caller-supplied component index, measures each group's
 * bounding box in the shared layout, and then moves every group as a block so the groups are
 * arranged side by side. InternalCompute builds the Component objects, can re-align each one on
 * its own, and splits them into multi-vertex (primary) and one-vertex (singleton) lists, each
 * sorted. It then chooses a single-row, singleton-border, singleton-baseline or standard tiling
 * arrangement. Each arrangement gets a ComponentMapping of positions from a mapper class.
 * ApplyMapping then translates each component's vertices and edges in the Layout to its slot,
 * shifted by Origin.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Layout.Algorithms;
using i2.Notebook.NuGraph.Layout.Algorithms.Miscellaneous;
using i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component
{
    public sealed class ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>
        : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge  : IEdge<TVertex>
    {
        #region [ Private Fields.                                   ]

        /// <summary>
        /// Added to every mapped position in ApplyMapping, so the whole arrangement starts at this
        /// point instead of at (0, 0).
        /// </summary>
        private Point mOrigin;
        /// <summary>
        /// Half of this value becomes each component's margin, so the default of 40 gives 20 on
        /// every side and makes each component 40 wider and taller than its bounding box.
        /// </summary>
        private double mOffset;
        private bool mAutoAlign;
        private bool mOrderByHeight;
        private bool mSubRowPacking;
        private bool mSingleRow;
        private SingletonFormat mSingletonFormat;
        private double mAspectRatio;

        /// <summary>
        /// Returns a zero-based component index per vertex; indices must not be negative because
        /// they index the component list directly. The largest index plus one sets how many
        /// components exist.
        /// </summary>
        private Func<TVertex, int> mVertexComponent;
        private Func<TVertex, int> mVertexClass;
        /// <summary>
        /// Orders singleton components by their only vertex, used when no other key tells them
        /// apart.
        /// </summary>
        private Comparison<TVertex> mVertexCompare;

        #endregion

        /// <summary>
        /// Initializes an new instance of the ComponentLayoutAlgorithm class.
        /// </summary>
        public ComponentLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, 
                                        Func<TVertex, int> vertexComponent, Func<TVertex, int> vertexClass, 
                                        Comparison<TVertex> vertexCompare)
            : base(visitedGraph, visitedLayout)
        {
            // Defaults give standard tiling at the origin with a square target aspect ratio and no
            // alignment, height ordering, sub-row packing or single-row mode.
            mOrigin          = new Point(0, 0);
            mOffset          = 40;
            mAutoAlign       = false;
            mSingleRow       = false;
            mOrderByHeight   = false;
            mSubRowPacking   = false;
            mSingletonFormat = SingletonFormat.Standard;
            mAspectRatio     = 1;

            mVertexComponent = vertexComponent;
            mVertexClass     = vertexClass;
            mVertexCompare   = vertexCompare;
        }

        #region [ Component - Helper Class                          ]

        /// <summary>
        /// A subgraph holding one component's vertices and edges that keeps a cached bounding box
        /// of their geometry in the shared layout. It can move all of its members at once.
        /// </summary>
        private class Component 
            : VertexAndEdgeListGraph<TVertex, TEdge>, IComponentInfo
        {
            #region [ Private Fields.                               ]

            private TGraph   mVisitedGraph;
            private Layout<TVertex, TEdge> mVisitedLayout;
            /// <summary>
            /// Starts as Rect.Empty and grows by union as members are added, so it is only current
            /// while positions change through Translate or after RecalculateBoundingBox.
            /// </summary>
            private Rect     mBoundingBox;
            private double   mMargin;

            #endregion

            #region [ Public Properties.                            ]

            public double Margin
            {
                get { return mMargin; }
            }

            public Rect BoundingBox
            {
                get { return mBoundingBox; }
            }

            public double Width
            {
                // The margin is counted on both sides; a box 100 wide with a margin of 20 reports
                // a width of 140, which is the size the mappers pack.
                get { return mBoundingBox.Width + 2.0 * mMargin; }
            }

            public double Height
            {
                get { return mBoundingBox.Height + 2.0 * mMargin; }
            }

            #endregion

            /// <summary>
            /// Initializes an new instance of the Component class.
            /// </summary>
            public Component(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, double margin)
            {
                mVisitedGraph = visitedGraph;
                mVisitedLayout = visitedLayout;
                mBoundingBox = Rect.Empty;
                mMargin = margin;
            }

            public override bool AddVertex(TVertex v)
            {
                bool result = base.AddVertex(v);
                
                if (result == true)
                {
                    // The box is widened only when the base class actually accepted the vertex, so
                    // a rejected add leaves the box untouched.
                    mBoundingBox.Union(mVisitedLayout.BoundingBox(v));
                }

                return(result);
            }

            public override bool AddEdge(TEdge e)
            {
                bool result = base.AddEdge(e);

                if (result == true)
                {
                    // Edge geometry is included too, so an edge that extends beyond its end
                    // vertices still lies inside the box.
                    mBoundingBox.Union(mVisitedLayout.BoundingBox(e));
                }

                return(result);
            }

            public void Translate(double x, double y)
            {
                Vector delta = new Vector(x, y);

                // Moves only this component's own vertices and edges in the shared layout, leaving
                // other components where they are.
                mVisitedLayout.Translate(this.Vertices, this.Edges, delta);

                // Shifts the cached box by the same delta instead of recomputing it, which keeps
                // it in step with the moved geometry at no extra cost.
                mBoundingBox = Rect.Offset(mBoundingBox, delta);
            }

            public Rect RecalculateBoundingBox()
            {
                // Needed after another algorithm has moved the members directly, for example the
                // axial alignment, because the union-built cache would then be stale.
                mBoundingBox = mVisitedLayout.BoundingBox(this.Vertices, this.Edges);
                return(mBoundingBox);
            }
        }

        /// <summary>
        /// A sized placeholder with no vertices, fed to the mappers to reserve space. ApplyMapping
        /// and the border helper skip it because its cast to Component yields null.
        /// </summary>
        private class DummyComponent : IComponentInfo
        {
            private double mWidth;
            private double mHeight;
            
            public double Width
            {
                get { return mWidth;  }
            }

            public double Height
            {
                get { return mHeight; }
            }

            public double Area
            {
                get { return mWidth * mHeight; }
            }

            public DummyComponent()
            {
                mWidth  = 0.0;
                mHeight = 0.0;
            }

            public DummyComponent( double width, double height )
            {
                mWidth  = width;
                mHeight = height;
            }
        }

        #endregion

        #region [ Public Properties.                                ]

        public Point Origin
        {
            get { return mOrigin; }
            set { mOrigin = value; }
        }

        public double Offset
        {
            get { return mOffset; }
            set { mOffset = value; }
        }

        public double Margin
        {
            // Derived rather than stored, so changing Offset changes the margin of components
            // built afterwards; the default Offset of 40 gives 20.
            get { return mOffset / 2.0; }
        }

        public bool AutoAlign
        {
            get { return mAutoAlign; }
            set { mAutoAlign = value; }
        }

        public bool OrderByHeight
        {
            get { return mOrderByHeight; }
            set { mOrderByHeight = value; }
        }

        public bool SubRowPacking
        {
            get { return mSubRowPacking; }
            set { mSubRowPacking = value; }
        }

        public bool SingleRow
        {
            get { return mSingleRow; }
            set { mSingleRow = value; }
        }

        public SingletonFormat SingletonFormat
        {
            get { return mSingletonFormat; }
            set { mSingletonFormat = value; }
        }

        /// <summary>
        /// Passed to the tiling mappers as the target shape; a value below 1 also turns on portrait
        /// mode in auto-alignment.
        /// </summary>
        public double AspectRatio
        {
            get { return mAspectRatio;  }
            set { mAspectRatio = value; }
        }

        #endregion

        /// <summary>
        /// The Compute method should finds the connected sub-graph components of the input graph.
        /// In addition, it should layout them out in the display, using a chosen mapping algorithm.
        /// </summary>
        protected override void InternalCompute()
        {
            List<Component> componentList = BuildComponentList(mVertexComponent);

            // BuildComponentList yields no components when the graph has no vertices, so the
            // method returns with the layout unchanged.
            if (componentList.Count == 0)       
                return;                         // Nothing to do, as there are no vertices in the input graph.

            // Alignment runs before sorting and packing because it can change each component's
            // width and height, which both steps depend on.
            if (mAutoAlign == true)
                DoAutoAlignment(componentList);

            List<Component> primaryComponents;
            List<Component> singletonComponents;
            List<Component> sortedComponents = ExtractSortedComponentLists(componentList, out primaryComponents, out singletonComponents);

            // The single-row branch uses the unsorted list and sorts it by counts itself, so the
            // singleton split and height ordering have no effect here.
            if (mSingleRow == true)             // This is a special cased layout option, where there is effectively no need to extract the singleton components.
            {
                DoSingleRowLayout(componentList);
            }
            else
            {
                // Special singleton handling needs both kinds present; with only one kind, the
                // standard layout gets the sorted list, with primaries first and singletons after.
                bool handleSingletons = (primaryComponents.Count != 0 && singletonComponents.Count != 0);

                if (handleSingletons && mSingletonFormat == SingletonFormat.Border)
                    DoSingletonBorderLayout(primaryComponents, singletonComponents);
                else
                if (handleSingletons && mSingletonFormat == SingletonFormat.Baseline)
                    DoSingletonBaselineLayout(primaryComponents, singletonComponents);
                else
                    DoStandardLayout(sortedComponents);
            }
        }

        private void DoAutoAlignment( List<Component> componentList )
        {
            foreach (Component component in componentList)
            {
                // Each Component serves as the graph for the alignment pass, so only its own
                // members are realigned.
                new AxialAlignmentLayoutAlgorithm<Component, TVertex, TEdge>(component, this.Layout)
                {
                    PortraitMode = (mAspectRatio < 1.0)
                                
                }.Compute();

                // Alignment moves vertices behind the cached box, so it is rebuilt before any
                // packing uses Width or Height.
                component.RecalculateBoundingBox();
            }
        }

        private void DoSingleRowLayout( List<Component> componentList )
        {
            // Largest components first, by vertex count and then edge count.
            componentList.Sort(CompareComponentCounts);

            List<IComponentInfo> mappingList = new List<IComponentInfo>(componentList.Count);

            foreach (Component component in componentList)
            {
                mappingList.Add(component);
            }

            // Places every component in one horizontal row in the sorted order.
            MapperHorizontalOnly<ComponentMapping> mapper = new MapperHorizontalOnly<ComponentMapping>();
            ComponentMapping mapping = mapper.Mapping(mappingList);

            ApplyMapping(mapping);
        }

        private void DoSingletonBorderLayout( List<Component> primaryComponents, List<Component> singletonComponents )
        {
            SingletonBorderLayoutHelper helper = new SingletonBorderLayoutHelper(primaryComponents, singletonComponents, mAspectRatio, mSubRowPacking );

            ComponentMapping mapping = helper.Run();

            ApplyMapping(mapping);
        }

        private void DoSingletonBaselineLayout(List<Component> primaryComponents, List<Component> singletonComponents)
        {
            SingletonBaselineLayoutHelper helper = new SingletonBaselineLayoutHelper( primaryComponents, singletonComponents, mAspectRatio, mSubRowPacking );

            ComponentMapping mapping = helper.Run();

            ApplyMapping(mapping);
        }

        private void DoStandardLayout( List<Component> sortedComponents )
        {
            List<IComponentInfo> mappingList = new List<IComponentInfo>(sortedComponents.Count);

            foreach (Component component in sortedComponents)
            {
                mappingList.Add(component);
            }

            MapperOptimalTileToRows<ComponentMapping> mapper = new MapperOptimalTileToRows<ComponentMapping>( mAspectRatio, mSubRowPacking );

            ComponentMapping mapping = mapper.Mapping(mappingList);

            ApplyMapping(mapping);
        }

        /// <summary>
        /// Mapped positions refer to the top-left corner of each margin-expanded box. With Left 50,
        /// Margin 20, mci.X 0 and Origin.X 0, left is 30 and the shift is -30, leaving the box's
        /// Left at 20 so the margin sits inside the slot. Dummy entries are ignored.
        /// </summary>
        private void ApplyMapping(IComponentMapping mapping)
        {
            foreach (IMappedComponentInfo mci in mapping.MappedComponents)
            {
                double offsetX = mOrigin.X + mci.X;
                double offsetY = mOrigin.Y + mci.Y;

                Component component = mci.ComponentInfo as Component;

                if (component != null)
                {
                    double left = component.BoundingBox.Left - component.Margin;
                    double top  = component.BoundingBox.Top  - component.Margin;

                    component.Translate( offsetX - left, offsetY - top );
                }
            }
        }

        /// <summary>
        /// Makes two passes over the vertices: the first finds how many components are needed, and
        /// the second fills them. Every component is created up front so later passes can index
        /// them directly.
        /// </summary>
        private List<Component> BuildComponentList( Func<TVertex, int> vertexComponent )
        {
            int numComponents = 0;

            foreach (TVertex vertex in VisitedGraph.Vertices)
            {
                int iComponent = vertexComponent( vertex );

                // For example, indices 0 and 2 give three components; index 1 then stays empty and
                // ends up in the singleton list, since its vertex count is not above one.
                numComponents = Math.Max( numComponents, iComponent + 1 );
            }

            List<Component> componentList = new List<Component>(numComponents);

            for (int i = 0; i < numComponents; i++)
            {
                componentList.Add(new Component(this.VisitedGraph, this.Layout, this.Margin));   
            }

            foreach (TVertex vertex in VisitedGraph.Vertices)
            {
                int iComponent = vertexComponent(vertex);

                componentList[iComponent].AddVertex(vertex);
            }

            foreach (TEdge edge in VisitedGraph.Edges)
            {
                // An edge goes to the component of its first vertex, so both ends are expected to
                // share that component's index.
                int iComponent = vertexComponent(edge.Vertex1);

                componentList[iComponent].AddEdge(edge);
            }

            return componentList;
        }

        /// <summary>
        /// Splits components by vertex count into primaries (more than one vertex) and the rest. It
        /// sorts each list and also returns them combined, with primaries first.
        /// </summary>
        private List<Component> ExtractSortedComponentLists(List<Component> componentList, out List<Component> primaryComponents, out List<Component> singletonComponents)
        {
            primaryComponents   = new List<Component>();
            singletonComponents = new List<Component>();

            foreach (Component component in componentList)
            {
                if (component.VertexCount > 1)
                    primaryComponents.Add(component);
                else
                    singletonComponents.Add(component);
            }

            // Height ordering puts the tallest first; otherwise the larger components by count
            // come first.
            if (mOrderByHeight == true)
                primaryComponents.Sort(CompareComponentHeights);
            else
                primaryComponents.Sort(CompareComponentCounts);

            // Singletons all have one vertex, so without height ordering they are ordered only by
            // the vertex comparison.
            if (mOrderByHeight == true)
                singletonComponents.Sort(CompareComponentHeights);
            else
                singletonComponents.Sort(CompareSingletonComponents);

            List<Component> sortedComponentList = new List<Component>(componentList.Count);

            sortedComponentList.AddRange(primaryComponents);
            sortedComponentList.AddRange(singletonComponents);

            return(sortedComponentList);
        }

        /// <summary>
        /// Sorts in descending order: the vertex count decides first, then the edge count. Two
        /// singletons with equal counts fall back to comparing their vertices. With comp1 at 3
        /// vertices and comp2 at 5, the result is 2, so comp2 sorts first.
        /// </summary>
        private int CompareComponentCounts(Component comp1, Component comp2)
        {
            int result;

            result = comp2.VertexCount - comp1.VertexCount;

            if (result == 0)
                result = comp2.EdgeCount - comp1.EdgeCount;

            if (result == 0 && comp1.VertexCount == 1)
                result = CompareSingletonComponents(comp1, comp2);

            return result;
        }

        private int CompareComponentHeights(Component comp1, Component comp2)
        {
            int result;

            // Math.Sign turns the double difference into -1, 0 or 1, keeping fractional
            // differences that an integer cast would drop; the taller component sorts first.
            result = Math.Sign(comp2.Height - comp1.Height);

            if (result == 0)
                result = CompareComponentCounts(comp1, comp2);

            return result;
        }

        private int CompareSingletonComponents(Component comp1, Component comp2)
        {
            // Each singleton holds exactly one vertex, so the first vertex found is its only one.
            TVertex v1 = comp1.Vertices.FindFirst();
            TVertex v2 = comp2.Vertices.FindFirst();

            int result = mVertexCompare(v1, v2);

            return result;
        }

        /// <summary>
        /// Packs the primaries first, then tiles the singletons around a blank block the size of
        /// that packed result. The singleton positions are merged into the primary mapping.
        /// </summary>
        private class SingletonBorderLayoutHelper
        {
            private List<Component> mPrimaryComponents;
            private List<Component> mSingletonComponents;
            private double          mDesiredAspectRatio;
            private bool            mSubRowPacking;

            public SingletonBorderLayoutHelper( List<Component> primaryComponents, List<Component> singletonComponents, double desiredAspectRatio, bool subRowPacking  )
            {
                mPrimaryComponents   = primaryComponents;
                mSingletonComponents = singletonComponents;
                mDesiredAspectRatio  = desiredAspectRatio;
                mSubRowPacking       = subRowPacking;
            }

            public ComponentMapping Run()
            {
                DummyComponent dummyComponent = new DummyComponent();

                // The first dummy is 0 by 0, so PackComponentList leaves it out and the primaries
                // are packed alone.
                ComponentMapping primaryLayout = PackComponentList(dummyComponent, mPrimaryComponents);

                // The second dummy has the primary layout's size, so the singleton packing
                // reserves a space that large among the singletons.
                dummyComponent = new DummyComponent(primaryLayout.Width, primaryLayout.Height);

                ComponentMapping singletonLayout = PackComponentList(dummyComponent, mSingletonComponents);

                foreach (IMappedComponentInfo mci in singletonLayout.MappedComponents)
                {
                    Component component = mci.ComponentInfo as Component;

                    // Filters out the dummy's own entry, so only real singletons are added; their
                    // positions are copied without any shift.
                    if (component != null)
                    {
                        primaryLayout.AddMappedComponent(new MappedComponentInfo(mci.X, mci.Y, mci.ComponentInfo));
                    }
                }

                return(primaryLayout);
            }

            private ComponentMapping PackComponentList(DummyComponent dummyComponent, List<Component> componentList)
            {
                // An empty list gives an empty mapping without calling the mapper.
                if (componentList.Count == 0)
                {
                    return new ComponentMapping();
                }

                List<IComponentInfo> mappingList = new List<IComponentInfo>(componentList.Count);

                // The dummy is included only when it has positive area, so a zero-sized
                // placeholder never takes a slot.
                if (dummyComponent.Area > 0.0)
                {
                    mappingList.Add(dummyComponent);
                }

                foreach (Component component in componentList)
                {
                    mappingList.Add(component);
                }

                MapperOptimalTileToRows<ComponentMapping> mapper = new MapperOptimalTileToRows<ComponentMapping>( mDesiredAspectRatio, mSubRowPacking );

                ComponentMapping mapping = mapper.Mapping(mappingList);

                return(mapping);
            }
        }

        /// <summary>
        /// Stacks the primaries above the singletons, tiling both lists to one shared width. A
        /// bisection over that width moves the combined shape toward the desired aspect ratio.
        /// </summary>
        private class SingletonBaselineLayoutHelper
        {
            private List<Component> mPrimaryComponents;
            private List<Component> mSingletonComponents;
            private double          mDesiredAspectRatio;
            private bool            mSubRowPacking;

            public SingletonBaselineLayoutHelper(List<Component> primaryComponents, List<Component> singletonComponents, double desiredAspectRatio, bool subRowPacking)
            {
                mPrimaryComponents   = primaryComponents;
                mSingletonComponents = singletonComponents;
                mDesiredAspectRatio  = desiredAspectRatio;
                mSubRowPacking       = subRowPacking;
            }

            public ComponentMapping Run()
            {
                double minWidthPrimary;
                double maxWidthPrimary;
                double totalWidthPrimary;

                GetWidthInfo(mPrimaryComponents, out minWidthPrimary, out maxWidthPrimary, out totalWidthPrimary);

                double minWidthSingleton;
                double maxWidthSingleton;
                double totalWidthSingleton;

                GetWidthInfo(mSingletonComponents, out minWidthSingleton, out maxWidthSingleton, out totalWidthSingleton);

                // The narrowest width tried must fit the widest single component, and the widest
                // is the larger total width, which fits either list in one row. Primaries of width
                // 100 and 200 with three singletons of 40 give bounds of 200 and 300.
                double minFixedWidth = Math.Max( maxWidthPrimary, maxWidthSingleton );
                double maxFixedWidth = Math.Max( totalWidthPrimary, totalWidthSingleton );

                // Half the narrowest component width in either list; widths 100 and 40 give 20.
                double initialWidth = 0.5 * Math.Min(minWidthPrimary, minWidthSingleton);

                BisectionWidthAdjuster<ComponentMapping> adjuster = new BisectionWidthAdjuster<ComponentMapping>( GetFixedWidthMapping, mDesiredAspectRatio, minFixedWidth, maxFixedWidth, initialWidth, 0.01, 22 );

                ComponentMapping mapping = adjuster.Compute();

                return(mapping);
            }

            private void GetWidthInfo( List<Component> componentList, out double minWidth, out double maxWidth, out double totalWidth )
            {
                // An empty list would leave minWidth at double.MaxValue. Run is reached only when
                // both lists are non-empty, so that never reaches the width bounds.
                minWidth   = double.MaxValue;
                maxWidth   = 0.0;
                totalWidth = 0.0;

                foreach (Component component in componentList)
                {
                    totalWidth = totalWidth + component.Width;
                    maxWidth   = Math.Max(maxWidth, component.Width);
                    minWidth   = Math.Min(minWidth, component.Width);
                }
            }

            /// <summary>
            /// The adjuster calls this for each trial width. It tiles both lists at that width and
            /// shifts every singleton down by the primary mapping's height so they start below the
            /// primaries.
            /// </summary>
            private ComponentMapping GetFixedWidthMapping(double width)
            {
                ComponentMapping mappingP = GetFixedWidthMapping(mPrimaryComponents, width);
                ComponentMapping mappingS = GetFixedWidthMapping(mSingletonComponents, width);

                double delta = mappingP.Height;

                foreach (IMappedComponentInfo mci in mappingS.MappedComponents)
                {
                    mappingP.AddMappedComponent(new MappedComponentInfo(mci.X, mci.Y + delta, mci.ComponentInfo));
                }

                return(mappingP);
            }

            /// <summary>
            /// Tiles a single list into rows no wider than the given width, splitting rows into
            /// sub-rows when sub-row packing is on.
            /// </summary>
            private ComponentMapping GetFixedWidthMapping(List<Component> componentList, double width)
            {
                List<IComponentInfo> mappingList = new List<IComponentInfo>(componentList.Count);

                foreach (Component component in componentList)
                {
                    mappingList.Add(component);
                }

                MapperFixedWidthTileToSubRows<ComponentMapping> mapper = new MapperFixedWidthTileToSubRows<ComponentMapping>( width, mSubRowPacking );

                ComponentMapping mapping = mapper.Mapping(mappingList);

                return(mapping);
            }
        }
   }
}
