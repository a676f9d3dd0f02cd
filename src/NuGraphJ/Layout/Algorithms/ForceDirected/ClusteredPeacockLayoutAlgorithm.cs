/*
 * Lays out a graph whose vertices carry group ids in two force-directed passes that share one
 * XSimulator, then writes each item's center back to the layout. The simulator builds one
 * ForceItem per vertex and one spring per edge, with pairwise repulsion and springs scaled by a
 * target length and per-vertex radii. Phase 1 minimizes these with a conjugate-gradients solver.
 * Phase 2 switches the simulator's mode, which zeroes both repulsion and springs, and adds a group
 * meta force, so that force alone drives movement. Phase 2 starts from wherever phase 1 left the
 * items, so the two phases must run in this order.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected {
    using System.Collections.Generic;

    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;
    using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers;


    public sealed class ClusteredPeacockLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Properties

        /// <summary>
        /// Base distance handed to the simulator when the layout runs (80 by default). It sets the
        /// springs' scale and the repulsion reach. It is read once, at simulator creation, so it
        /// must be set before computing.
        /// </summary>
        private double mTargetLength;
        public double TargetLength {
            get { return this.mTargetLength; }
            set { this.mTargetLength = value; }
        }

        /// <summary>
        /// Vertex-to-group map held by reference, not copied, so SetVertexGroup writes into the
        /// caller's dictionary. Every vertex that ends an edge needs an entry, because edge
        /// classification indexes it with both endpoints.
        /// </summary>
        private IDictionary<TVertex, string> mVertexGroupIds;
        public string GetVertexGroup(TVertex v) {
            // The dictionary indexer throws when v has no group entry.
            return this.mVertexGroupIds[v];
        }
        public void SetVertexGroup(TVertex v, string vertexGroup) {
            this.mVertexGroupIds[v] = vertexGroup;
        }

        private bool mRunPhase1;
        public bool RunPhase1 {
            get { return this.mRunPhase1; }
            set { this.mRunPhase1 = value; }
        }

        private bool mRunPhase2;
        public bool RunPhase2 {
            get { return this.mRunPhase2; }
            set { this.mRunPhase2 = value; }
        }

        /// <summary>
        /// Chooses the boundary shape for vertex radii in phase 2 only; phase 1 always uses the
        /// cached Harel-Koren radius.
        /// </summary>
        private bool mEllipsoidalBoundaries;
        public bool EllipsoidalBoundaries {
            get { return this.mEllipsoidalBoundaries; }
            set { this.mEllipsoidalBoundaries = value; }
        }

        #endregion




        #region Constructor

        public ClusteredPeacockLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, IDictionary<TVertex, string> vertexGroups)
             : this(visitedGraph, visitedLayout, vertexGroups, NgCancellationToken.None) { }

        /// <summary>
        /// Defaults are a target length of 80, both phases enabled and rectangular boundaries.
        /// </summary>
        public ClusteredPeacockLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> visitedLayout, IDictionary<TVertex, string> vertexGroups, NgCancellationToken cancelToken)
            : base(visitedGraph, visitedLayout, cancelToken) {

            this.mTargetLength = 80.0;
            this.mVertexGroupIds = vertexGroups;
            this.mRunPhase1 = true;
            this.mRunPhase2 = true;
            this.mEllipsoidalBoundaries = false;
        }

        #endregion




        #region Compute Methods

        protected override void InternalCompute() {
            DoForceDirectedLayout();
        }

        private void DoForceDirectedLayout() {
            // Edge paths for all edges are cleared before any vertex position changes.
            this.VisitedLayout.ClearEdgePaths(this.VisitedGraph.Edges);
            // One simulator is built and shared by both phases, so phase 2 continues from phase
            // 1's item positions, and the mode switch persists afterward.
            XSimulator simulator = new XSimulator(this.VisitedGraph, this.VisitedLayout, this.mVertexGroupIds, this.mTargetLength);
            DoForceDirectedPhase1(simulator);
            DoForceDirectedPhase2(simulator);
        }

        private void DoForceDirectedPhase1(XSimulator simulator) {
            // When phase 1 is skipped, phase 2 starts from the vertex centers the simulator copied
            // from the layout at creation.
            if (!this.RunPhase1) {
                return;
            }
            ForceDirectedSolver solver = new ConjugateGradientsSolver(simulator, 200);
            while (!solver.Converged) {
                solver.ImproveSolution();
            }
            // Writing positions back here means phase 1's result reaches the layout even when
            // phase 2 is skipped.
            simulator.UpdateLayout();
        }

        private void DoForceDirectedPhase2(XSimulator simulator) {
            if (!this.RunPhase2) {
                return;
            }
            // Phase2 mode makes both vertex repulsion and edge springs contribute zero force, so
            // the group meta force added below is the only source of movement. It also switches
            // item radii to boundary-based shapes.
            simulator.ForceMode = XForceMode.Phase2;
            simulator.BoundaryType = this.EllipsoidalBoundaries ? XBoundaryType.Ellipsoidal : XBoundaryType.Rectangular;
            // The group force is registered only here, so it never acts during phase 1.
            XGroupMetaForce groupForce = new XGroupMetaForce(simulator);
            simulator.AddForce(groupForce);
            ForceDirectedSolver solver = new ConjugateGradientsSolver(simulator, 50);
            while (!solver.Converged) {
                solver.ImproveSolution();
            }
            simulator.UpdateLayout();
        }





        /// <summary>
        /// Selects the force formulas. Phase1 uses Harel-Koren radii with active springs and
        /// repulsion; Phase2 zeroes both.
        /// </summary>
        private enum XForceMode {
            Phase1,  // HK
            Phase2,
        }

        private enum XBoundaryType {
            Rectangular,
            Ellipsoidal,
        }




        /// <summary>
        /// Holds the graph, layout and group map, plus vertex-to-item and edge-to-spring maps, and
        /// answers mode-dependent radius queries for the forces. Items are created in the graph's
        /// vertex enumeration order.
        /// </summary>
        private sealed class XSimulator : ForceSimulator {

            #region Temp Data Structures

            private TGraph mVisitedGraph;
            public TGraph VisitedGraph {
                get { return this.mVisitedGraph; }
            }

            private Layout<TVertex, TEdge> mLayout;
            public Layout<TVertex, TEdge> Layout {
                get { return this.mLayout; }
            }

            private IDictionary<TVertex, string> mVertexGroups;
            public IDictionary<TVertex, string> VertexGroups {
                get { return this.mVertexGroups; }
            }

            private Dictionary<TVertex, ForceItem> mVertexItems;
            public Dictionary<TVertex, ForceItem> VertexItems {
                get { return this.mVertexItems; }
            }

            private Dictionary<TEdge, XSpringAttraction> mEdgeSprings;
            public Dictionary<TEdge, XSpringAttraction> EdgeSprings {
                get { return this.mEdgeSprings; }
            }

            #endregion




            #region Temp Simulator Overrides

            private double mForceCap;
            public double ForceCap {
                get { return this.mForceCap; }
                set { this.mForceCap = value; }
            }

            /// <summary>
            /// Read on every evaluation by the springs, the repulsion and GetItemRadius; it is
            /// Phase1 from construction.
            /// </summary>
            private XForceMode mForceMode;
            public XForceMode ForceMode {
                get { return this.mForceMode; }
                set { this.mForceMode = value; }
            }

            private XBoundaryType mBoundaryType;
            public XBoundaryType BoundaryType {
                get { return this.mBoundaryType; }
                set { this.mBoundaryType = value; }
            }

            /// <summary>
            /// Harel-Koren radius per item, computed once from the item's size at construction and
            /// returned for every phase-1 radius query.
            /// </summary>
            private Dictionary<ForceItem, double> mHarelKorenRadius;
            public double GetRadiusHK(ForceItem item) {
                return this.mHarelKorenRadius[item];
            }

            #endregion



            #region Constructor

            public XSimulator(TGraph visitedGraph, Layout<TVertex, TEdge> layout, IDictionary<TVertex, string> vertexGroups, double targetLength)
                : base(targetLength) {

                this.mVisitedGraph = visitedGraph;
                this.mLayout = layout;
                this.mVertexGroups = vertexGroups;

                // Create forces that affect all the vertices.
                XVertexVertexRepulsion vertRepel = new XVertexVertexRepulsion(this);
                // Repulsion is registered before any item exists; it reads the simulator's item
                // list on each evaluation, so it also covers items created afterward.
                this.AddForce(vertRepel);

                // Create a ForceItem for each vertex.
                // Also maintain a map from vertex to its corresponding force item.
                {
                    this.mVertexItems = new Dictionary<TVertex, ForceItem>();
                    this.mHarelKorenRadius = new Dictionary<ForceItem, double>();
                    double[] loc = new double[2];
                    double[] size = new double[2];
                    // Each vertex's center and width/height become a 2-D item. Reusing loc and
                    // size works because the ForceItem constructor copies both arrays into its
                    // own.
                    foreach (TVertex v in this.mVisitedGraph.Vertices) {
                        VertexGeometry vg = this.mLayout.Geometry(v);
                        loc[0] = vg.CenterX;
                        loc[1] = vg.CenterY;
                        size[0] = vg.Width;
                        size[1] = vg.Height;
                        ForceItem fi = this.CreateItem(loc, size, false);
                        this.mVertexItems[v] = fi;
                        this.mHarelKorenRadius[fi] = ForceUtilities.HarelKorenRadius(fi.Size);
                    }
                }

                // Create a Spring for each edge.
                // Also maintain a map from spring to its corresponding edge.
                {
                    this.mEdgeSprings = new Dictionary<TEdge, XSpringAttraction>();
                    // Springs are built only after all items exist, so both endpoint lookups can
                    // succeed; an edge whose endpoint is not among the graph's vertices throws
                    // here.
                    foreach (TEdge e in this.mVisitedGraph.Edges) {
                        bool withinGroup = this.IsWithinGroupEdge(e);
                        TVertex v1 = e.Vertex1;
                        ForceItem fi1 = this.mVertexItems[v1];
                        TVertex v2 = e.Vertex2;
                        ForceItem fi2 = this.mVertexItems[v2];
                        XSpringAttraction sa = new XSpringAttraction(this, fi1, fi2, withinGroup);
                        this.AddSpring(sa);
                        this.mEdgeSprings[e] = sa;
                    }
                }

                this.mForceCap = 1.7976931348623156e+305;
                this.mForceMode = XForceMode.Phase1;
                this.mBoundaryType = XBoundaryType.Rectangular;
            }

            #endregion



            #region Helper Methods

            /// <summary>
            /// True when both endpoints map to equal group strings under ordinal comparison; two
            /// null ids also count as equal. Throws if either endpoint has no entry.
            /// </summary>
            private bool IsWithinGroupEdge(TEdge e) {
                TVertex v1 = e.Vertex1;
                string g1 = this.mVertexGroups[v1];
                TVertex v2 = e.Vertex2;
                string g2 = this.mVertexGroups[v2];
                bool result = string.Equals(g1, g2);
                return result;
            }

            public void UpdateLayout() {
                foreach (KeyValuePair<TVertex, ForceItem> kvp in this.mVertexItems) {
                    TVertex v = kvp.Key;
                    ForceItem fi = kvp.Value;
                    // Narrows each coordinate from double to float when storing the center.
                    this.mLayout.SetCenter(v, (float)fi.Location[0], (float)fi.Location[1]);
                }
            }

            /// <summary>
            /// In Phase1 this returns the cached Harel-Koren radius and ignores coords. In Phase2
            /// it returns a rectangular or ellipsoidal radius computed from the item's location,
            /// its size and coords, where coords is the other item's location.
            /// </summary>
            public double GetItemRadius(ForceItem item, double[] coords) {
                double result = 0.0;
                if (this.ForceMode == XForceMode.Phase1) {
                    result = this.GetRadiusHK(item);
                } else {
                    if (this.BoundaryType == XBoundaryType.Rectangular) {
                        result = ForceUtilities.RectangularRadius(item.Location, item.Size, coords);
                    } else {
                        result = ForceUtilities.EllipsoidalRadius(item.Location, item.Size, coords);
                    }
                }
                return result;
            }

            #endregion
        }




        /// <summary>
        /// Edge spring between two items; IsIntraEdge records whether both endpoints share a group.
        /// </summary>
        private class XSpringAttraction : Spring {

            #region Simulator Reference Properties

            private XSimulator mForceSimulator;

            public double TargetLength {
                get { return this.mForceSimulator.TargetLength; }
            }

            #endregion




            #region Additional Properties

            private bool mIsIntraEdge;

            public bool IsIntraEdge {
                get { return this.mIsIntraEdge; }
            }

            #endregion




            #region Constructor

            public XSpringAttraction(XSimulator fsim, ForceItem item1, ForceItem item2)
                : this(fsim, item1, item2, false) {
            }

            public XSpringAttraction(XSimulator fsim, ForceItem item1, ForceItem item2, bool intraEdge)
                : base(item1, item2) {

                this.mForceSimulator = fsim;
                this.mIsIntraEdge = intraEdge;
            }

            #endregion




            #region Accumulator Methods

            /// <summary>
            /// Pulls the two items toward each other along d = loc2 - loc1, scaled by the factor
            /// and by the other item's mass. For example, factor 2, unit masses and d = (30, 40)
            /// add (60, 80) to item1's force and subtract it from item2's. In Phase2 the factor is
            /// forced to zero, so springs add nothing.
            /// </summary>
            public override void GetForce() {
                ForceItem item1 = this.Item1;
                ForceItem item2 = this.Item2;
                double f = this.SpringAttractionFactor(item1, item2);
                if (this.mForceSimulator.ForceMode == XForceMode.Phase2) {
                    f = 0.0;
                }
                double f1 = f * item2.Mass;
                double f2 = f * item1.Mass;
                int dims = item1.Dimensions;
                for (int i = 0; i < dims; i++) {
                    double d = item2.Location[i] - item1.Location[i];
                    item1.Force[i] += f1 * d;
                    item2.Force[i] -= f2 * d;
                }
            }

            #endregion



            #region Helper Methods

            /// <summary>
            /// In phase 1 the factor is distance over (target length + summed radii), so the pull
            /// grows linearly with separation. Distance 200, target 80 and radii 10 and 10 give 200
            /// / 100 = 2. The other branch gives (dist - r) / target.
            /// </summary>
            private double SpringAttractionFactor(ForceItem item1, ForceItem item2) {
                double r1 = this.mForceSimulator.GetItemRadius(item1, item2.Location);
                double r2 = this.mForceSimulator.GetItemRadius(item2, item1.Location);
                double r = r1 + r2; // sum of the node radii, to account for the node sizes
                double d = this.TargetLength;
                double dist = ForceUtilities.VecDist(item1.Location, item2.Location);
                double result = (this.mForceSimulator.ForceMode == XForceMode.Phase1) ? dist / (d + r) : (dist - r) / d;
                return result;
            }

            #endregion
        }




        #region Phase 1 Classes

        /// <summary>
        /// Pairwise repulsion over all simulator items, with each unordered pair handled once.
        /// </summary>
        private class XVertexVertexRepulsion : Force {

            #region Simulator Reference Properties

            private XSimulator mForceSimulator;

            public double TargetLength {
                get { return this.mForceSimulator.TargetLength; }
            }

            #endregion



            #region Constructor

            public XVertexVertexRepulsion(XSimulator fsim) {
                this.mForceSimulator = fsim;
            }

            #endregion



            #region Accumulator Methods

            public override void Init() {
            }

            /// <summary>
            /// Visits only the items that precede item1 in the simulator's list and stops at item1
            /// itself. Because Accumulate calls this for every item, each pair is processed exactly
            /// once, and the opposite updates below cover both members. d is the vector from item1
            /// to item2.
            /// </summary>
            public override void GetForce(ForceItem item1) {
                int dims = item1.Dimensions;
                double[] d = new double[dims];
                foreach (ForceItem item2 in this.mForceSimulator.Items) {
                    if (item2 == item1) {
                        break;
                    }
                    for (int i = 0; i < dims; ++i) {
                        d[i] = item2.Location[i] - item1.Location[i];
                    }
                    double distance = ForceUtilities.VecLen(d);
                    // Coincident items get a seeded random offset of at most 0.01 per axis, which
                    // gives the pair a direction to separate along and a nonzero distance.
                    if (distance == 0.0) {
                        for (int i = 0; i < dims; ++i) {
                            d[i] = this.mForceSimulator.RandomDisplacement(0.01);
                        }
                        distance = ForceUtilities.VecLen(d);
                    }

                    double r1 = this.mForceSimulator.GetItemRadius(item1, item2.Location);
                    double r2 = this.mForceSimulator.GetItemRadius(item2, item1.Location);
                    // The reach r is the target length plus both radii. Inside the reach the
                    // factor is (r/distance)^2, and beyond it (r/distance)^3, so the factor falls
                    // off faster once items are apart. With r = 100 it is 4 at distance 50 and
                    // 0.125 at distance 200; both branches give 1 at distance == r.
                    double r = this.TargetLength + r1 + r2;
                    double f = (distance < r) ? ForceUtilities.Square(r / distance) : ForceUtilities.Cube(r / distance);
                    if (this.mForceSimulator.ForceMode == XForceMode.Phase2) {
                        // In phase 2, real vertices should not repel each other.
                        f = 0.0;
                    }
                    // item1 is pushed away from item2 and item2 away from item1, each scaled by
                    // the other item's mass.
                    double f1 = f * item2.Mass;
                    double f2 = f * item1.Mass;
                    for (int i = 0; i < dims; ++i) {
                        item1.Force[i] -= f1 * d[i];
                        item2.Force[i] += f2 * d[i];
                    }
                }
            }

            #endregion
        }

        #endregion




        /// <summary>
        /// Binds the group meta force to this simulator's graph, vertex items and group map, with a
        /// distance argument of five times the target length (400 with the default 80).
        /// </summary>
        private sealed class XGroupMetaForce : GroupMetaForce<TGraph, TVertex, TEdge> {

            #region Simulator Reference Properties

            private XSimulator mForceSimulator;

            #endregion



            #region Constructor

            public XGroupMetaForce(XSimulator fsim)
                : base(fsim.VisitedGraph,
                    fsim.VertexItems,
                    fsim.VertexGroups,
                    5.0 * fsim.TargetLength) {

                this.mForceSimulator = fsim;
            }

            #endregion
        }

        #endregion
    }
}
