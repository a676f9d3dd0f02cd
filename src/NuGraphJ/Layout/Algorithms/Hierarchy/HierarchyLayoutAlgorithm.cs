/*
 * Lays out a graph as layered trees. Vertices get levels from a breadth-first search out of the
 * given roots, and the tree built from those levels goes to a general tree layout. Its positions
 * are then written back into the graph's layout. InternalCompute hands the work to a
 * HierarchyWorker, which makes one VertexRecord per reached vertex and builds one of two trees: a
 * plain rooted tree, where a vertex's parent is the first vertex to reach it, or a CustomTreeGraph
 * that keeps every link to the next level and later picks the parent nearest in a tentative rank
 * layout. Both trees hang from an artificial level-0 root, with the real roots at level 1. After
 * placement, the worker numbers vertices within each level and rebuilds every edge path, adding
 * corner bends or flat-edge bumps when those options are set.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Geometry;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Rank;
using i2.Notebook.NuGraphJ.Layout.Enums;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy
{
    /// <summary>The Hierarchy Layout algorithm. Given a graph whose edges are usually small and
    /// whose vertices are of nonzero size, this algorithm lays out the vertices so that the
    /// edges flow hierarchically in some direction, that is: vertices at the source end of an
    /// edge do not overlap vertices at the target end. In the resulting layout, the vertices 
    /// are placed so that edge crossings are always avoided.</summary>
    public sealed class HierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Gap between consecutive levels, 80 by default; passed to the tree layout and also used
        /// to place the bend points of bent edges.
        /// </summary>
        private double mLayerSeparation;
        /// <summary>
        /// Gap between neighbouring vertices in a level, 80 by default; halved between vertices
        /// with the same parent when GroupSiblings is set.
        /// </summary>
        private double mVertexSeparation;

        /// <summary>
        /// Which side the roots sit on; mapped to a RootLocationEnum when the layout runs.
        /// </summary>
        private LayoutOrientationEnum mLayoutOrientation;
        /// <summary>
        /// Line-up of differently sized vertices within a level; only Top and Bottom map to
        /// distinct tree alignments, and every other value gives AlignmentInLevelEnum.Origin.
        /// </summary>
        private LayerJustificationEnum mLayerJustification;

        /// <summary>
        /// When set, an edge between a vertex and its tree parent gets two control points, so it
        /// runs as a stepped path rather than a diagonal.
        /// </summary>
        private bool mInsertCorners;
        private bool mGroupSiblings;
        /// <summary>
        /// Chooses the tree builder; it has no effect when there is a single root and the edge
        /// count is one less than the vertex count.
        /// </summary>
        private bool mReduceCrossings;
        private bool mBendFlatEdges;
        /// <summary>
        /// Orders the roots and each vertex's newly reached children in the standard tree; it
        /// cannot be null after construction, because the constructor throws.
        /// </summary>
        private IComparer<TVertex> mVertexComparer;
        /// <summary>
        /// Private copy of the caller's root list, so later changes to that list do not affect the
        /// layout.
        /// </summary>
        private List<TVertex> mRootVertices;

        // ----------------------------------------
        // ------- construction
        // ----------------------------------------

        /// <summary>Constructs the algorithm and passes it the comparer that determines the left - right
        /// order of vertices at a given level within the tree.</summary>
        /// <param name="visitedGraph">The graph to be laid out.</param>
        /// <param name="layout">The input layout.</param>
        /// <param name="rootVertices">The vertices that are to be the roots of the trees.</param>
        /// <param name="vertexComparer">Comparer to resolve ordering of vertices on a level.</param>
        public HierarchyLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout, List<TVertex> rootVertices, IComparer<TVertex> vertexComparer)
            : this(visitedGraph, layout, rootVertices, vertexComparer, NgCancellationToken.None)
        {
        }
        /// <summary>Constructs the algorithm and passes it the comparer that determines the left - right
        /// order of vertices at a given level within the tree.</summary>
        /// <param name="visitedGraph">The graph to be laid out.</param>
        /// <param name="layout">The input layout.</param>
        /// <param name="rootVertices">The vertices that are to be the roots of the trees.</param>
        /// <param name="cancelToken">A cancellation token.</param>
        /// <param name="vertexComparer">Comparer to resolve ordering of vertices on a level.</param>
        public HierarchyLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout, List<TVertex> rootVertices, IComparer<TVertex> vertexComparer, NgCancellationToken cancelToken)
            : base(visitedGraph, layout, cancelToken)
        {
            // Every flag starts off, so a plain Compute gives the standard breadth-first tree with
            // straight edges.
            mLayerSeparation = 80.0;
            mVertexSeparation = 80.0;
            mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
            mLayerJustification = LayerJustificationEnum.Middle;

            mInsertCorners = false;
            mGroupSiblings = false;
            mReduceCrossings = false;
            mBendFlatEdges = false;

            mVertexComparer = vertexComparer;
            if (vertexComparer == null)
            {
                throw new ArgumentNullException("vertexComparer");
            }

            // A null rootVertices makes the List constructor throw ArgumentNullException.
            mRootVertices = new List<TVertex>(rootVertices);
        }

        // ----------------------------------------
        // --- public properties
        // ---------------------------------------
        public double LayerSeparation
        {
            // None of the setters check their value; the worker reads the properties when Compute
            // runs.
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

        public bool InsertCorners
        {
            get { return mInsertCorners; }
            set { mInsertCorners = value; }
        }

        /// <summary>Try to layout siblings near each other</summary>
        public bool GroupSiblings
        {
            get { return mGroupSiblings; }
            set { mGroupSiblings = value; }
        }

        /// <summary>Try to reduce edge crossings by repeatedly relocating vertices at the same level</summary>
        public bool ReduceCrossings
        {
            get { return mReduceCrossings; }
            set { mReduceCrossings = value; }
        }

        /// <summary>Add two bends to any flat edge that spans more than one rank, to reduce clutter for labels</summary>
        public bool BendFlatEdges
        {
            get { return mBendFlatEdges; }
            set { mBendFlatEdges = value; }
        }

        /// <summary>
        /// A graph with no vertices or an empty root list leaves the layout untouched. Otherwise a
        /// fresh worker, with its own empty record dictionary, does all the work for this run.
        /// </summary>
        protected override void InternalCompute()
        {
            if (VisitedGraph.VertexCount == 0 || mRootVertices.Count == 0)
            {
                return;
            }

            HierarchyWorker alg = new HierarchyWorker(this);
            alg.DoLayout(mRootVertices);
        }

        #region Private classes
        /// <summary>
        /// Wrapper the tree layout sees for each vertex: the breadth-first level, the vertex size
        /// and the offset from its centre to its origin. A record made by the parameterless
        /// constructor is the artificial root and wraps no vertex.
        /// </summary>
        private class VertexRecord : INodeExtent<VertexRecord>
        {
            /// <summary>
            /// Level 0 is used only by the artificial root; real roots are at level 1, and each
            /// breadth-first step adds one.
            /// </summary>
            private int mLevel;
            private TVertex mVertex;
            private NgSize mSize;
            /// <summary>
            /// Holds origin minus centre. Example: origin (0,0) and centre (20,10) give (-20,-10).
            /// </summary>
            private NgVector mOrigin;

            //used in reducing crossings
            private double mX;
            /// <summary>
            /// Zero-based place of the vertex among those on its level, in X order;
            /// SetVertexLevelRankPos fills it in, and IsSpanningFlatEdge reads it.
            /// </summary>
            private int mLevelRankPos;

            public int Level
            {
                get { return mLevel; }
            }
            public TVertex Vertex
            {
                get { return mVertex; }
            }
            public NgSize Size
            {
                get { return mSize; }
            }
            public NgVector Origin
            {
                get { return mOrigin; }
            }
            public double Width
            {
                get { return mSize.Width; }
            }
            public double Height
            {
                get { return mSize.Height; }
            }
            /// <summary>
            /// Only the artificial root has level 0, so this marks the one record with no graph
            /// vertex behind it.
            /// </summary>
            public bool IsRoot
            {
                get { return (0 == mLevel); }
            }

            #region Constructors
            /// <summary>
            /// Builds the artificial root: level 0, zero size and offset, default vertex.
            /// </summary>
            public VertexRecord()
            {
                mLevel = 0;
                mVertex = default(TVertex);
                mSize.Width = 0;
                mSize.Height = 0;
                mOrigin.X = 0.0;
                mOrigin.Y = 0.0;
                mX = 0.0;
                mLevelRankPos = 0;
            }

            /// <summary>
            /// Crossing-related fields start at zero; X is filled in later by the rank layout or
            /// the final tree positions.
            /// </summary>
            public VertexRecord(TVertex v, NgSize size, NgVector origin, int level)
            {
                mLevel = level;
                mVertex = v;
                mSize = size;
                mOrigin = origin;
                mX = 0.0;
                mLevelRankPos = 0;
            }
            #endregion

            #region Properties used when reducing crossings
            /// <summary>
            /// In reduced-crossings mode this first holds the tentative centre X. After the final
            /// layout it holds the coordinate along the level, whichever axis that is.
            /// </summary>
            public double X { get { return mX; } set { mX = value; } }
            public int LevelRankPos { get { return mLevelRankPos; } set { mLevelRankPos = value; } }
            #endregion

            #region INodeExtent Members

            /// <summary>
            /// Both INodeExtent methods read the record passed in, not this instance, so any record
            /// can answer for any other.
            /// </summary>
            public NgSize GetSize(VertexRecord node)
            {
                return node.Size;
            }

            public NgVector GetOrigin(VertexRecord node)
            {
                return node.Origin;
            }
            #endregion
        }

        /// <summary>
        /// Orders records by level, then by X within a level; SetVertexLevelRankPos relies on this
        /// to number each level's vertices in order.
        /// </summary>
        private class VertexRecordRankPosComparer : IComparer<VertexRecord>
        {
            public VertexRecordRankPosComparer()
            {
            }

            #region IComparer<VertexRecord> Members

            public int Compare(VertexRecord vr1, VertexRecord vr2)
            {
                int result = 0;
                // If the comparison throws, for instance on a null record, the pair is reported as
                // equal and the exception is not raised.
                try
                {
                    result = vr1.Level - vr2.Level;
                    if (0 == result)
                    {
                        // Math.Sign turns a fractional X difference into -1, 0 or 1, so a
                        // difference of 0.4 still orders the pair instead of truncating to 0.
                        result = Math.Sign(vr1.X - vr2.X);
                    }
                }
                catch (Exception x)
                {
                    string msg = x.Message;
                    result = 0;
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Orders edges by the X of their target; used to sort each vertex's out-edges so its
        /// children follow their tentative positions.
        /// </summary>
        private class VertexRecordEdgeComparer : IComparer<Edge<VertexRecord>>
        {
            IGraph<VertexRecord, Edge<VertexRecord>> _graph;
            public VertexRecordEdgeComparer(IGraph<VertexRecord, Edge<VertexRecord>> graph)
            {
                _graph = graph;
            }

            #region IComparer<VertexRecordEdge> Members

            public int Compare(Edge<VertexRecord> e1, Edge<VertexRecord> e2)
            {
                int result = 0;
                try
                {
                    VertexRecord v1 = _graph.Target(e1);
                    double v1x = v1.X;
                    VertexRecord v2 = _graph.Target(e2);
                    double v2x = v2.X;
                    if (v1x < v2x) { result = -1; }
                    else if (v1x > v2x) { result = 1; }
                    else { result = 0; }
                }
                catch (Exception x)
                {
                    string msg = x.Message;
                    result = 0;
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Tree for reduced-crossings mode. It starts as a layered graph holding every link from
        /// one level to the next, and MakeTree thins it to one in-edge per vertex. The IRootedTree
        /// members then read parents and children straight from the edges.
        /// </summary>
        private class CustomTreeGraph : BGraph<VertexRecord, Edge<VertexRecord>>, IRootedTree<VertexRecord>
        {
            VertexRecord _root;
            public CustomTreeGraph(VertexRecord root, int vertexCapacity)
                : base(false, false, vertexCapacity)
            {
                _root = root;
                AddVertex(root);
            }

            /// <summary>
            /// Needs the layered graph built first. Runs a tentative rank layout to fill X, keeps
            /// for each non-root vertex the in-edge whose source has the nearest X, removes the
            /// rest and sorts out-edges by target X.
            /// </summary>
            public void MakeTree()
            {
                // do full layout so we know who is connected to who
                DoRankLayoutCoordinateAssignment();

                #region Cull unwanted edges to create tree
                // determine which edges to remove
                var edgesToRemove = new List<Edge<VertexRecord>>();
                foreach (VertexRecord node in Vertices)
                {
                    // The artificial root has no in-edges to choose from and stays the root.
                    if (node == _root) { continue; }
                    double x = node.X;
                    double minDiff = double.MaxValue;
                    Edge<VertexRecord> nearestEdge = null;

                    // The in-edges are copied so the chosen one can be taken out of the copy,
                    // leaving only the losers to collect.
                    var edges = new List<Edge<VertexRecord>>(InEdges(node));
                    foreach (var edge in edges)
                    {
                        VertexRecord pred = Source(edge);
                        double predX = pred.X;
                        double diff = Math.Abs(predX - x);
                        // Strict less-than keeps the first of equally near parents. Example: a
                        // vertex at X 3 with parents at X 1 and 4 keeps the edge from X 4, with
                        // distances 2 and 1.
                        if (diff < minDiff)
                        {
                            nearestEdge = edge;
                            minDiff = diff;
                        }
                    }
                    edges.Remove(nearestEdge);
                    edgesToRemove.AddRange(edges);
                }
                // now remove edges
                RemoveEdges(edgesToRemove);
                #endregion

                // sort out on edges in x order for each vertex
                VertexRecordEdgeComparer erec = new VertexRecordEdgeComparer(this);
                // After culling, the out-edge order is what GetFirstChild, GetLastChild and the
                // child lists see, so sorting by target X carries the tentative order into the
                // tree.
                foreach (VertexRecord v in Vertices)
                {
                    SortOutEdges(v, erec);
                }
            }

            /// <summary>
            /// Lays this graph out with unit separations, top to bottom, only to learn each
            /// record's relative horizontal place.
            /// </summary>
            private void DoRankLayoutCoordinateAssignment()
            {
                var coords = new Layout<VertexRecord, Edge<VertexRecord>>(Vertices, Edges);
                new RankLayoutAlgorithm<CustomTreeGraph, VertexRecord, Edge<VertexRecord>>(this, coords, null)
                    {
                        VertexSeparation = 1.0,
                        LayerSeparation = 1.0,
                        LayerJustification = LayerJustificationEnum.Middle,
                        LayoutOrientation = LayoutOrientationEnum.TopToBottom
                    }.Compute();

                // assign x position of each VertexRecord to its x position in the tentative layout
                foreach (VertexRecord vr in Vertices)
                {
                    // The tentative centre X becomes the value MakeTree and
                    // VertexRecordEdgeComparer read.
                    vr.X = coords[vr].CenterX;
                }
            }

            #region IRootedTree Members
            public VertexRecord Root { get { return _root; } }
            /// <summary>
            /// After MakeTree each non-root vertex has one in-edge, so its source is the parent;
            /// the root has none and gets null.
            /// </summary>
            public VertexRecord GetParent(VertexRecord node)
            {
                VertexRecord result = null;
                Edge<VertexRecord> inEdge = null;
                if (InEdges(node).TryFindFirst(out inEdge))
                {
                    result = Source(inEdge);
                }
                return result;
            }
            /// <summary>
            /// A vertex with no out-edges left after culling is a leaf.
            /// </summary>
            public bool IsLeaf(VertexRecord node) { return IsOutEdgesEmpty(node); }
            public bool IsChildOfParent(VertexRecord node, VertexRecord parentNode)
            {
                return (GetParent(node) == parentNode);
            }
            public IEnumerable<VertexRecord> GetChildren(VertexRecord parentNode)
            {
                return GraphUtilities.GetNeighbours(this, parentNode);
            }

            /// <summary>
            /// Returns the neighbour list in reverse order.
            /// </summary>
            public IEnumerable<VertexRecord> GetChildrenReverse(VertexRecord parentNode)
            {
                List<VertexRecord> result = GraphUtilities.GetNeighbours(this, parentNode);
                result.Reverse();
                return result;
            }

            /// <summary>
            /// Target of the first out-edge, which after MakeTree's sort is the child with the
            /// smallest tentative X; null for a leaf.
            /// </summary>
            public VertexRecord GetFirstChild(VertexRecord parentNode)
            {
                VertexRecord result = null;
                Edge<VertexRecord> outEdge = null;
                if (OutEdges(parentNode).TryFindFirst(out outEdge))
                {
                    result = Target(outEdge);
                }
                return result;
            }

            /// <summary>
            /// Target of the last out-edge, the child with the largest tentative X after sorting;
            /// null for a leaf.
            /// </summary>
            public VertexRecord GetLastChild(VertexRecord parentNode)
            {
                VertexRecord result = null;
                Edge<VertexRecord> outEdge = null;
                if (OutEdges(parentNode).TryFindLast(out outEdge))
                {
                    result = Target(outEdge);
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Tree-layout settings taken from the outer algorithm's properties; NormaliseLayout is
        /// always false.
        /// </summary>
        private class CustomConfiguration : IConfiguration<VertexRecord>
        {
            double _levelSeparation;
            double _nodeSeparation;
            bool _groupSiblings;
            RootLocationEnum _rootLocation;
            AlignmentInLevelEnum _alignmentInLevel;
            IRootedTree<VertexRecord> _tree;
            bool _normaliseLayout;

            public CustomConfiguration(
                double levelSeparation, double nodeSeparation, bool groupSiblings,
                RootLocationEnum rootLocation, AlignmentInLevelEnum alignmentInLevel,
                IRootedTree<VertexRecord> tree)
            {
                _levelSeparation = levelSeparation;
                _nodeSeparation = nodeSeparation;
                _groupSiblings = groupSiblings;
                _rootLocation = rootLocation;
                _alignmentInLevel = alignmentInLevel;
                _tree = tree;
                _normaliseLayout = false;
            }

            /// <summary>
            /// Level 1 holds the real roots, so the step from the artificial root to them gets no
            /// gap; each later level is a full separation away. With 80, levels 1, 2 and 3 sit 0,
            /// 80 and 80 beyond the previous level.
            /// </summary>
            public double LevelSeparation(int nextLevel)
            {
                // nextLevel is 1 based
                double result = (1 == nextLevel ? 0.0 : _levelSeparation);
                return result;
            }
            /// <summary>
            /// With GroupSiblings, two vertices sharing a parent get half the gap, 40 instead of
            /// 80. The real roots all share the artificial root, so they too get the half gap.
            /// </summary>
            public double NodeSeparation(VertexRecord node1, VertexRecord node2)
            {
                double result = _nodeSeparation;
                if (_groupSiblings)
                {
                    VertexRecord parent1 = _tree.GetParent(node1);
                    VertexRecord parent2 = _tree.GetParent(node2);
                    if (parent1 == parent2)
                    {
                        result = _nodeSeparation / 2.0;
                    }
                }
                return result;
            }

            public RootLocationEnum RootLocation { get { return _rootLocation; } }
            public AlignmentInLevelEnum AlignmentInLevel { get { return _alignmentInLevel; } }
            public bool NormaliseLayout { get { return _normaliseLayout; } }
        }

        #region HierarchyWorker
        /// <summary>
        /// State for one layout run: the record for every vertex reached from the roots.
        /// FindOrCreateVertexRecord creates the records once, and the tree builders, the edge-path
        /// code and the rank numbering all share them.
        /// </summary>
        private class HierarchyWorker
        {
            private HierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> mOuterAlgorithm;
            private TGraph mVisitedGraph;

            /// <summary>
            /// Keyed by graph vertex; the artificial root is never stored here, so passes over the
            /// values cover real vertices only.
            /// </summary>
            private Dictionary<TVertex, VertexRecord> mAllRecords;

            public HierarchyWorker(HierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> outerAlgorithm)
            {
                mOuterAlgorithm = outerAlgorithm;
                mVisitedGraph = outerAlgorithm.VisitedGraph;

                mAllRecords = new Dictionary<TVertex, VertexRecord>();
            }

            /// <summary>Lay out the trees</summary>
            /// <param name="roots">The list of root nodes of the trees</param>
            public void DoLayout(List<TVertex> roots)
            {
                if (roots.Count == 0)
                {
                    return;
                }
                // Only counts are checked. Example: one root with 6 vertices and 5 edges counts as
                // a single tree and always uses the standard builder.
                bool isSingleTree = (1 == roots.Count && (mVisitedGraph.EdgeCount == mVisitedGraph.VertexCount - 1));
                IRootedTree<VertexRecord> tree = ((isSingleTree || !mOuterAlgorithm.ReduceCrossings)
                    ? BuildStandardRootedTree(roots)
                    : BuildReducedCrossingsTree(roots));
                // The tree itself is passed in so NodeSeparation can look up parents for
                // GroupSiblings.
                CustomConfiguration config = new CustomConfiguration(
                    mOuterAlgorithm.LayerSeparation,
                    mOuterAlgorithm.VertexSeparation,
                    mOuterAlgorithm.GroupSiblings,
                    GetRootLocationEnum(mOuterAlgorithm.LayoutOrientation),
                    GetAlignmentInLevelEnum(mOuterAlgorithm.LayerJustification),
                    tree);
                // The tree layout starts from the artificial root, so all root trees are placed as
                // children of one node.
                TreeLayoutAlgorithm<VertexRecord> alg = new TreeLayoutAlgorithm<VertexRecord>(tree, tree.Root, config);
                alg.Compute();

                // convert tree positions to graph positions
                foreach (KeyValuePair<VertexRecord, NgPoint> pair in alg.NodePositions)
                {
                    VertexRecord treeNode = pair.Key;
                    // The artificial root wraps no vertex, so only real records move; each tree
                    // position becomes that vertex's centre.
                    if (!treeNode.IsRoot)
                    {
                        VertexGeometry vertexGeom = mOuterAlgorithm.VisitedLayout.Geometry(treeNode.Vertex);
                        vertexGeom.Center = pair.Value;
                    }
                    // save x position of box in treeNode
                    treeNode.X = (alg.LevelChangeInYAxis ? pair.Value.X : pair.Value.Y);
                }

                // Needs X to hold the coordinate along the level, set in the loop above: X when
                // levels advance along Y, otherwise Y.
                SetVertexLevelRankPos();

                // make edges paths
                mOuterAlgorithm.VisitedLayout.ClearEdgePaths(mOuterAlgorithm.VisitedGraph.Edges);
                // Paths were cleared above, so each edge gets exactly one treatment. Tree edges
                // get corner bends under InsertCorners, flat edges passing over a vertex get a
                // bump under BendFlatEdges, and all others stay straight with their labels placed
                // on them. The tree-edge test is checked first.
                foreach (TEdge edge in mOuterAlgorithm.VisitedGraph.Edges)
                {
                    // do corner bends in treeedges
                    if (mOuterAlgorithm.InsertCorners && IsTreeEdge(edge, tree))
                    {
                        InsertTreeEdgeBends(edge, alg);
                    }
                    else if (mOuterAlgorithm.BendFlatEdges && IsSpanningFlatEdge(edge))
                    {
                        InsertFlatEdgeBends(edge, alg);
                    }
                    else
                    {
                        mOuterAlgorithm.VisitedLayout.DistributeLabelsOnSegment(edge, 0);
                    }
                }
            }

            /// <summary>
            /// Breadth-first tree: roots, sorted by the comparer, hang under an artificial root,
            /// and each frontier yields the next until no new vertex is found.
            /// </summary>
            private IRootedTree<VertexRecord> BuildStandardRootedTree(List<TVertex> roots)
            {
                var rootsSorted = new List<TVertex>(roots);
                rootsSorted.Sort(mOuterAlgorithm.mVertexComparer);

                // create a dummy root
                VertexRecord artificialRoot = new VertexRecord();
                // Every real root becomes a child of the dummy record, so the tree layout sees one
                // connected tree.
                var rt = new DefaultRootedTree<VertexRecord>(artificialRoot);

                var front = new List<VertexRecord>();
                foreach (TVertex root in rootsSorted)
                {
                    bool isNewVertexRecord = false;
                    // A root listed twice gets its existing record back with isNewVertexRecord
                    // false, so it is added only once.
                    VertexRecord rootVR = FindOrCreateVertexRecord(root, 1, out isNewVertexRecord);
                    if (null != rootVR)
                    {
                        if (isNewVertexRecord)
                        {
                            rt.AddChild(artificialRoot, rootVR);
                            front.Add(rootVR);
                        }
                    }
                }
                // Each pass returns the vertices first reached on the next level; an empty result
                // ends the search.
                while (front.Count > 0)
                {
                    front = MakeNewFrontier(front, rt);
                }
                return rt;
            }
            /// <summary>
            /// Gives each frontier vertex as children only the vertices it reaches first. A vertex
            /// reachable from several frontier vertices goes to whichever comes earlier in the
            /// frontier. Edges to vertices already claimed, or recorded at another level, add no
            /// child.
            /// </summary>
            private List<VertexRecord> MakeNewFrontier(List<VertexRecord> oldFrontier, DefaultRootedTree<VertexRecord> tree)
            {
                // All entries of a frontier share one level, and the caller's loop never passes an
                // empty frontier.
                int nOldLevel = oldFrontier[0].Level;
                int nNewLevel = nOldLevel + 1;
                var result = new List<VertexRecord>();
                foreach (VertexRecord vr in oldFrontier)
                {
                    TVertex oldV = vr.Vertex;
                    // Edges are walked without regard to direction, so levels follow hop count
                    // from the roots, not edge direction.
                    var neighbours = new List<TVertex>(mVisitedGraph.UDegree(oldV));
                    foreach (TEdge edge in mVisitedGraph.UEdges(oldV))
                    {
                        TVertex newV = mVisitedGraph.Opposite(edge, oldV);
                        bool isNewVertexRecord = false;
                        VertexRecord newVR = FindOrCreateVertexRecord(newV, nNewLevel, out isNewVertexRecord);
                        if (null != newVR)
                        {
                            if (isNewVertexRecord)
                            {
                                neighbours.Add(newV);
                            }
                        }
                    }
                    if (mOuterAlgorithm.mVertexComparer != null)
                    {
                        // Sorting is per parent, so the comparer orders siblings but never moves a
                        // vertex to another parent.
                        neighbours.Sort(mOuterAlgorithm.mVertexComparer);
                    }
                    foreach (TVertex newV in neighbours)
                    {
                        // The record was created in the loop above, so this lookup cannot miss.
                        VertexRecord newVR = mAllRecords[newV];
                        tree.AddChild(vr, newVR);
                        result.Add(newVR);
                    }
                }
                return result;
            }

            /// <summary>
            /// Same breadth-first levels, but built in a CustomTreeGraph that keeps every link
            /// between consecutive levels; MakeTree then picks one parent per vertex. Roots keep
            /// the given order here and are not sorted by the comparer.
            /// </summary>
            private IRootedTree<VertexRecord> BuildReducedCrossingsTree(List<TVertex> roots)
            {
                VertexRecord artificialRoot = new VertexRecord();
                // Capacity counts the artificial root as well as every graph vertex.
                CustomTreeGraph ctg = new CustomTreeGraph(artificialRoot, mVisitedGraph.VertexCount + 1);
                var front = new List<VertexRecord>();

                bool isNewVertexRecord = false;
                foreach (TVertex root in roots)
                {
                    VertexRecord rootVR = FindOrCreateVertexRecord(root, 1, out isNewVertexRecord);
                    if (null != rootVR)
                    {
                        if (isNewVertexRecord)
                        {
                            ctg.AddVertex(rootVR);
                            front.Add(rootVR);
                            // Each real root gets one edge from the artificial root, so MakeTree
                            // has exactly one candidate parent for it.
                            ctg.AddEdge(new Edge<VertexRecord>(artificialRoot, rootVR));
                        }
                    }
                }

                while (front.Count > 0)
                {
                    front = MakeNewFrontier(front, ctg);
                }

                // The parent choice needs every level in place, so it runs only after the search
                // ends.
                ctg.MakeTree();
                return ctg;
            }
            /// <summary>
            /// Same breadth-first step as the standard builder, but it records links to the next
            /// level instead of choosing parents.
            /// </summary>
            private List<VertexRecord> MakeNewFrontier(List<VertexRecord> oldFrontier, CustomTreeGraph ctg)
            {
                int nOldLevel = oldFrontier[0].Level;
                int nNewLevel = nOldLevel + 1;
                var result = new List<VertexRecord>();
                foreach (VertexRecord vr in oldFrontier)
                {
                    TVertex oldV = vr.Vertex;
                    foreach (TEdge edge in mVisitedGraph.UEdges(oldV))
                    {
                        TVertex newV = mVisitedGraph.Opposite(edge, oldV);
                        bool isNewVertexRecord = false;
                        VertexRecord newVR = FindOrCreateVertexRecord(newV, nNewLevel, out isNewVertexRecord);
                        if (null != newVR)
                        {
                            if (isNewVertexRecord)
                            {
                                ctg.AddVertex(newVR);
                                result.Add(newVR);
                            }
                            // Unlike the standard tree, every edge to the next level is kept,
                            // including to vertices another parent reached first, so MakeTree can
                            // choose the nearest parent later. Edges to vertices on other levels
                            // are dropped because FindOrCreateVertexRecord returns null. Parallel
                            // edges of the graph give a single edge here, as the tree graph refuses
                            // parallel edges.
                            if (!ctg.OutEdges(vr, newVR).Exists())
                            {
                                ctg.AddEdge(new Edge<VertexRecord>(vr, newVR));
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// An edge is a tree edge when either end is the tree parent of the other; in the
            /// reduced-crossings tree that is the edge MakeTree kept.
            /// </summary>
            private bool IsTreeEdge(TEdge e, IRootedTree<VertexRecord> tree)
            {
                TVertex v0 = e.Vertex1;
                VertexRecord vr0 = mAllRecords[v0];
                TVertex v1 = e.Vertex2;
                VertexRecord vr1 = mAllRecords[v1];
                bool result = (vr0 == tree.GetParent(vr1) || vr1 == tree.GetParent(vr0));
                return result;
            }
            private void InsertTreeEdgeBends(TEdge e, TreeLayoutAlgorithm<VertexRecord> alg)
            {
                //
                // make bend point at an empty layer between vertex 0 and 1.
                //
                TVertex v0 = e.Vertex1;
                VertexRecord vr0 = mAllRecords[v0];
                NgPoint or0 = mOuterAlgorithm.VisitedLayout.GetOrigin(vr0.Vertex);
                int l0 = vr0.Level;
                TVertex v1 = e.Vertex2;
                VertexRecord vr1 = mAllRecords[v1];
                NgPoint or1 = mOuterAlgorithm.VisitedLayout.GetOrigin(vr1.Vertex);
                int l1 = vr1.Level;
                // The bends go in the gap in front of the deeper of the two levels.
                int layerWithBend = (l0 < l1 ? l1 : l0);
                // GetStartOfLevel of the deeper level, moved back by half a layer separation in
                // the direction LevelChangeSign gives; with 80 that is 40 into the gap.
                double av = alg.GetStartOfLevel(layerWithBend) - 0.5 * alg.LevelChangeSign * mOuterAlgorithm.LayerSeparation;
                EdgeGeometry eg = mOuterAlgorithm.VisitedLayout.Geometry(e);

                const double SameLevelSlopSize = 1.0;   // less than this is considered same level

                // Stays true when both origins line up along the level within SameLevelSlopSize,
                // e.g. X 100 and 100.5; then no bends are added.
                bool isVertical = true;
                if (alg.LevelChangeInYAxis)
                {
                    // y is same in both layers
                    if (Math.Abs(or0.X - or1.X) > SameLevelSlopSize)
                    {
                        // Two points at depth av, one in line with each end, make a stepped path:
                        // out of the first vertex, across the gap, then into the second.
                        eg.AddControlPoint(new NgPoint(or0.X, av));
                        eg.AddControlPoint(new NgPoint(or1.X, av));
                        isVertical = false;
                    }
                }
                else
                {
                    // x is same in both layers
                    if (Math.Abs(or0.Y - or1.Y) > SameLevelSlopSize)
                    {
                        eg.AddControlPoint(new NgPoint(av, or0.Y));
                        eg.AddControlPoint(new NgPoint(av, or1.Y));
                        isVertical = false;
                    }
                }
                if (isVertical)
                {
                    // Labels on a straight edge go in one half of the segment: 0 to 50 when
                    // Vertex1 is the deeper end, 50 to 100 when Vertex2 is.
                    int pos0 = 50;
                    int pos1 = 100;
                    if (layerWithBend == l0)
                    {
                        pos0 = 0;
                        pos1 = 50;
                    }
                    mOuterAlgorithm.VisitedLayout.DistributeLabelsOnSegment(e, 0, pos0, pos1);
                }
                else
                {
                    // Two bends give three segments. The first bend lines up with Vertex1, so
                    // offset 0 is the piece at Vertex1 and offset 2 the piece at Vertex2; labels
                    // go on the piece at the deeper end.
                    int indexOffset = (layerWithBend == l0 ? 0 : 2);
                    mOuterAlgorithm.VisitedLayout.DistributeLabelsOnSegment(e, indexOffset);
                }
            }

            /// <summary>
            /// A flat edge joins two vertices on one level. It counts as spanning only when their
            /// rank positions differ by more than one, e.g. 0 and 2, so at least one vertex sits
            /// between them.
            /// </summary>
            private bool IsSpanningFlatEdge(TEdge e)
            {
                TVertex v0 = e.Vertex1;
                VertexRecord vr0 = mAllRecords[v0];
                TVertex v1 = e.Vertex2;
                VertexRecord vr1 = mAllRecords[v1];
                bool result = false;
                if (vr0.Level == vr1.Level)
                {
                    // flat edge is of possible interest...
                    result = Math.Abs(vr1.LevelRankPos - vr0.LevelRankPos) > 1;
                }
                return result;
            }
            /// <summary>
            /// Adds one control point halfway between the ends along the level and a quarter layer
            /// separation before the level's start, so the edge leaves the row. With separation 80
            /// that is 20 back; ends at X 100 and 300 give the point at X 200.
            /// </summary>
            private void InsertFlatEdgeBends(TEdge e, TreeLayoutAlgorithm<VertexRecord> alg)
            {
                //
                // make bend point at an empty layer between vertex 0 and 1.
                //
                TVertex v0 = e.Vertex1;
                VertexRecord vr0 = mAllRecords[v0];
                NgPoint or0 = mOuterAlgorithm.VisitedLayout.GetOrigin(vr0.Vertex);
                int l0 = vr0.Level;
                TVertex v1 = e.Vertex2;
                VertexRecord vr1 = mAllRecords[v1];
                NgPoint or1 = mOuterAlgorithm.VisitedLayout.GetOrigin(vr1.Vertex);
                int l1 = vr1.Level;
                double av = alg.GetStartOfLevel(l0) - 0.25 * alg.LevelChangeSign * mOuterAlgorithm.LayerSeparation;
                EdgeGeometry eg = mOuterAlgorithm.VisitedLayout.Geometry(e);
                if (alg.LevelChangeInYAxis)
                {
                    double aveY = 0.5 * (or0.X + or1.X);
                    eg.AddControlPoint(new NgPoint(aveY, av));
                }
                else
                {
                    double aveX = 0.5 * (or0.Y + or1.Y);
                    eg.AddControlPoint(new NgPoint(av, aveX));
                }
                // The single bend leaves two segments; labels go on segment 0.
                mOuterAlgorithm.VisitedLayout.DistributeLabelsOnSegment(e, 0);
            }

            /// <summary>
            /// Returns v's record, creating it at the given level the first time v is seen. A
            /// vertex recorded at a different level gives null, which every caller treats as
            /// skipping that edge. One already at the same level comes back with firstVisit false.
            /// </summary>
            private VertexRecord FindOrCreateVertexRecord(TVertex v, int level, out bool firstVisit)
            {
                VertexRecord vr = null;
                if (mAllRecords.TryGetValue(v, out vr))
                {
                    firstVisit = false;
                    // check for nongeneric graphs
                    if (vr.Level != level)
                    {
                        // Levels are visited in order, so a different stored level is always an
                        // earlier one; edges back to earlier levels never become tree links.
                        vr = null;
                    }
                }
                else
                {
                    firstVisit = true;
                    VertexGeometry vg = mOuterAlgorithm.VisitedLayout[v];
                    // The record keeps the centre-to-origin offset, because the tree positions are
                    // later written back as vertex centres.
                    NgVector offset = vg.Origin - vg.Center;
                    vr = new VertexRecord(v, vg.Size, offset, level);
                    mAllRecords.Add(vr.Vertex, vr);
                }
                return vr;
            }

            /// <summary>
            /// Numbers vertices 0, 1, 2 within each level in X order, restarting at every new
            /// level. Example: three level-2 vertices at X 10, 50 and 90 get 0, 1 and 2.
            /// </summary>
            private void SetVertexLevelRankPos()
            {
                // get ordered level - pos list of all verts
                List<VertexRecord> rankPosList = new List<VertexRecord>(mAllRecords.Count);
                rankPosList.AddRange(mAllRecords.Values);
                VertexRecordRankPosComparer compR = new VertexRecordRankPosComparer();
                rankPosList.Sort(compR);

                // num verts in each level
                int nVerticesInLevel = 0;
                // Real levels start at 1, so the first record always triggers the reset below.
                int currentLevel = 0;
                for (int i = 0; i < rankPosList.Count; ++i)
                {
                    VertexRecord vr = rankPosList[i];
                    // peeking
                    if (vr.Level != currentLevel)
                    {
                        currentLevel = vr.Level;
                        nVerticesInLevel = 0;
                    }
                    vr.LevelRankPos = nVerticesInLevel;
                    nVerticesInLevel++;
                }
            }

            /// <summary>
            /// Orientation values other than the four handled fall back to Top.
            /// </summary>
            private RootLocationEnum GetRootLocationEnum(LayoutOrientationEnum orientation)
            {
                RootLocationEnum result = RootLocationEnum.Top;
                if (orientation == LayoutOrientationEnum.TopToBottom)
                {
                    result = RootLocationEnum.Top;
                }
                else if (orientation == LayoutOrientationEnum.BottomToTop)
                {
                    result = RootLocationEnum.Bottom;
                }
                else if (orientation == LayoutOrientationEnum.LeftToRight)
                {
                    result = RootLocationEnum.Left;
                }
                else if (orientation == LayoutOrientationEnum.RightToLeft)
                {
                    result = RootLocationEnum.Right;
                }
                return result;
            }
            /// <summary>
            /// Middle, the default justification, and any other value map to Origin.
            /// </summary>
            private AlignmentInLevelEnum GetAlignmentInLevelEnum(LayerJustificationEnum justification)
            {
                AlignmentInLevelEnum result = AlignmentInLevelEnum.Origin;
                if (justification == LayerJustificationEnum.Top)
                {
                    result = AlignmentInLevelEnum.TowardsRoot;
                }
                else if (justification == LayerJustificationEnum.Bottom)
                {
                    result = AlignmentInLevelEnum.AwayFromRoot;
                }
                return result;
            }
        }
        #endregion
        #endregion
    }
}
