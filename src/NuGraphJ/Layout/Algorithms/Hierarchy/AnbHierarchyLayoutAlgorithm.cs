/*
 * Lays out a graph as a layered tree, grown by breadth-first search from the given root vertices.
 * A HierarchyWorker builds one VertexRecord per reachable vertex and links each to the vertex and
 * edge through which it was first reached, using the layer index as its Y. A recursive pass then
 * assigns rough X slots to the records. A second pass turns slots and layers into rounded
 * coordinates, and a third writes vertex centres into the layout and can add right-angled bend
 * points to tree edges. A shared Params object carries the running X suggestion, the recursion
 * depth, the rightmost slot used on each layer and the progress counters through these passes.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Geometry;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Computations;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy
{
    public sealed class AnbHierarchyLayoutAlgorithm<TGraph, TVertex, TEdge>
        : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>,
        IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Distance between consecutive layers; each vertex's layer index is multiplied by it.
        /// </summary>
        private double mLayerSeparation;
        /// <summary>
        /// Spacing between neighbouring vertices within a layer. Slots step by 2 and are multiplied
        /// by half of this, so adjacent siblings end up exactly one separation apart.
        /// </summary>
        private double mVertexSeparation;
        /// <summary>
        /// When true, layers advance along X and siblings spread along Y; when false, layers
        /// advance along Y.
        /// </summary>
        private bool mLayoutHorizontally;
        private bool mInsertCorners;
        private IComparer<TVertex> mVertexComparer;
        /// <summary>
        /// A private copy of the roots, so later changes to the caller's list do not affect the
        /// layout.
        /// </summary>
        private List<TVertex> mRootVertices;

        //-------- Constructors-----------------------------------------------
        public AnbHierarchyLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout,
            List<TVertex> rootVertices, IComparer<TVertex> vertexComparer)
            : this(visitedGraph, layout, rootVertices, vertexComparer, NgCancellationToken.None)
        {
        }
        /// <summary>
        /// Defaults are 80 for both separations, horizontal orientation and no corners. The
        /// comparer is checked only after it is stored, and a null rootVertices list makes the List
        /// copy constructor throw.
        /// </summary>
        public AnbHierarchyLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout,
            List<TVertex> rootVertices, IComparer<TVertex> vertexComparer, NgCancellationToken cancelToken)
            : base(visitedGraph, layout, cancelToken)
        {
            mLayerSeparation = 80;
            mVertexSeparation = 80;
            mLayoutHorizontally = true;
            mInsertCorners = false;

            mVertexComparer = vertexComparer;
            if (vertexComparer == null)
                throw new ArgumentNullException("vertexComparer");

            mRootVertices = new List<TVertex>(rootVertices);
        }

        //Properties---------------------------------------------
        public double LayerSeparation
        {
            get { return mLayerSeparation; }
            set { mLayerSeparation = value; }
        }

        public double VertexSeparation
        {
            get { return mVertexSeparation; }
            set { mVertexSeparation = value; }
        }

        public bool LayoutHorizontally
        {
            get { return mLayoutHorizontally; }
            set { mLayoutHorizontally = value; }
        }

        public bool InsertCorners
        {
            get { return mInsertCorners; }
            set { mInsertCorners = value; }
        }

        /// <summary>
        /// Returns without touching the layout when the graph has no vertices or no roots were
        /// given. Otherwise it clears the existing edge paths first, because the corner step only
        /// ever inserts control points.
        /// </summary>
        protected override void InternalCompute()
        {
            TGraph iGraph = VisitedGraph;

            if (iGraph.VertexCount == 0 || mRootVertices.Count == 0)
                return;

            VisitedLayout.ClearEdgePaths(VisitedGraph.Edges);

            DoHierarchyLayout();
        }

        /// <summary>
        /// Each call creates a fresh worker, so the record table and the rightmost-per-layer data
        /// never carry over between computations.
        /// </summary>
        private void DoHierarchyLayout()//Sugiyama algorithm without crossing optimization
        {
            HierarchyWorker varWorker = new HierarchyWorker(this);
            varWorker.DoLayout(mRootVertices);
        }

        /// <summary>
        /// Mutable state shared by every recursive call in the three passes. Recursion reads and
        /// updates SuggestedX, Level, RightMost and the progress counters in place, so call order
        /// matters.
        /// </summary>
        private class Params
        {
            /// <summary>
            /// Cap on child-descent depth in the slot pass. Exceeding it sets
            /// RecursionLevelsExceeded, which stops the remaining passes.
            /// </summary>
            public const int MaxRecursionLevels = 2250;

            private bool mRecursionLevelsExceeded;
            private AnbHierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> mOuterAlgorithm;
            private TGraph mVisitedGraph;
            private Layout<TVertex, TEdge> mVisitedLayout;
            private int mVertexCount;

            private int mProgressCount;
            private int mProgressPercent;

            private double mSuggestedX;

            /// <summary>
            /// Keyed by layer index (a record's PosY); the value is the slot of the last vertex
            /// finished on that layer.
            /// </summary>
            private Dictionary<double, double> mRightMost; //rightmost sofar for each level of hierarchy

            private int mLevel;

            private double mSepX;
            private double mSepY;
            private bool mSwap;
            private double mOffX;
            private double mOffY;

            private bool mAddCorners;

            public TGraph VisitedGraph { get { return mVisitedGraph; } }
            public Layout<TVertex, TEdge> VisitedLayout { get { return mVisitedLayout; } }
            public int ProgressCount { get { return mProgressCount; } set { mProgressCount = value; } }
            public int ProgressPercent { get { return mProgressPercent; } set { mProgressPercent = value; } }
            public double SuggestedX { get { return mSuggestedX; } set { mSuggestedX = value; } }

            public Dictionary<double, double> RightMost { get { return mRightMost; } }
            public int VertexCount { get { return mVertexCount; } }

            public int Level { get { return mLevel; } set { mLevel = value; } }

            public double SepX { get { return mSepX; } }
            public double SepY { get { return mSepY; } }
            public bool Swap { get { return mSwap; } }

            public double OffX { get { return mOffX; } }
            public double OffY { get { return mOffY; } }

            public bool AddCorners { get { return mAddCorners; } }

            public bool RecursionLevelsExceeded { get { return mRecursionLevelsExceeded; } set { mRecursionLevelsExceeded = value; } }

            public Params(AnbHierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> outerAlgorithm, Dictionary<double, double> rightMost)
            {
                mRecursionLevelsExceeded = false;
                mProgressCount = 0;
                mProgressPercent = 0;

                mOuterAlgorithm = outerAlgorithm;
                mVisitedGraph = outerAlgorithm.VisitedGraph;
                mVisitedLayout = outerAlgorithm.VisitedLayout;

                mVertexCount = mVisitedGraph.VertexCount;

                mSepX = outerAlgorithm.VertexSeparation;
                mSepY = outerAlgorithm.LayerSeparation;
                mSwap = outerAlgorithm.LayoutHorizontally;

                mAddCorners = outerAlgorithm.InsertCorners;

                mRightMost = rightMost;
            }

            public void ThrowIfCancellationRequested()
            {
                mOuterAlgorithm.ThrowIfCancellationRequested();
            }

            public void ReportProgress()
            {
                mOuterAlgorithm.OnProgressChanged(mProgressPercent);
            }

            public void SetLayoutParams(double suggestedX, int level)
            {
                mSuggestedX = suggestedX;
                mLevel = level;
            }

            /// <summary>
            /// After a root's subtree is laid out, this returns the root's own starting suggestion,
            /// which LayoutSubTree restores. The next root is then pushed right through the
            /// RightMost entry for layer 0.
            /// </summary>
            public void GetLayoutParams(ref double suggestedX)
            {
                suggestedX = mSuggestedX;
            }

            public void SetPositionParams(double xOff, double yOff, int level)
            {
                mOffX = xOff;
                mOffY = yOff;
                mLevel = level;
            }

            public void GetPositionParams()
            {
            }
        }

        /// <summary>
        /// Per-vertex tree node. PosX is a slot in half-separation units, PosY is the layer index,
        /// and FinalPosX/FinalPosY hold the rounded coordinates computed from them.
        /// </summary>
        private class VertexRecord
        {
            private double mPosX;
            private double mPosY;
            private double mFinalPosX;
            private double mFinalPosY;

            private TVertex mVertex;
            private TVertex mParentVertex;
            private TEdge mParentEdge;
            private List<VertexRecord> mChildren;

            public TVertex Vertex { get { return mVertex; } }
            public TVertex ParentVertex { get { return mParentVertex; } }
            public TEdge ParentEdge { get { return mParentEdge; } }

            public IEnumerable<VertexRecord> Children { get { return mChildren; } }
            public int ChildCount { get { return mChildren.Count; } }

            public double PosX { get { return mPosX; } set { mPosX = value; } }
            public double PosY { get { return mPosY; } set { mPosY = value; } }
            public double FinalPosX { get { return mFinalPosX; } set { mFinalPosX = value; } }
            public double FinalPosY { get { return mFinalPosY; } set { mFinalPosY = value; } }

            public VertexRecord(TVertex v)
            {
                mVertex = v;
                mParentVertex = default(TVertex);
                mParentEdge = default(TEdge);
                mChildren = new List<VertexRecord>();

                mPosX = 0;
                mPosY = 0;
                mFinalPosX = 0;
                mFinalPosY = 0;
            }

            public void AddChild(VertexRecord child)
            {
                mChildren.Add(child);
            }

            public void SetParent(TVertex parentEnd, TEdge parentConnection)
            {
                mParentVertex = parentEnd;
                mParentEdge = parentConnection;
            }

            /// <summary>
            /// Places this vertex at the suggested slot, then lays its children out left to right,
            /// starting childCount-1 slots to the left so they straddle it. Finally it centres the
            /// vertex over its first and last child. Example: a suggestion of 0 with two leaf
            /// children gives children at -1 and 1 and the parent at 0.
            /// </summary>
            public void LayoutSubTree(Params varParams)//topdown rough tree layout
            {
                double mySuggestedX = varParams.SuggestedX;

                double rightMostOnThisLevel;
                // Keeps at least two slots (one full separation) between this vertex and the
                // rightmost vertex already finished on its layer. For instance, a suggestion of 3
                // when the rightmost is 3 becomes 5.
                if (varParams.RightMost.TryGetValue(this.PosY, out rightMostOnThisLevel))
                    if (mySuggestedX <= rightMostOnThisLevel + 1)
                        mySuggestedX = rightMostOnThisLevel + 2;

                this.PosX = mySuggestedX;
                // With 3 children and a slot of 10, the first child is suggested 8 and the next
                // ones follow at 10 and 12, unless a layer's rightmost pushes them further.
                varParams.SuggestedX = mySuggestedX - mChildren.Count + 1;

                UpdateProgressAndCancellation(varParams);
                foreach (VertexRecord child in mChildren)
                {
                    // Level counts descents from the root. On overflow the loop stops without
                    // restoring it, since the whole layout is abandoned anyway.
                    varParams.Level++;
                    if (varParams.Level > Params.MaxRecursionLevels)
                    {
                        varParams.RecursionLevelsExceeded = true;
                        break;
                    }

                    child.LayoutSubTree(varParams);

                    varParams.Level--;
                    if (!varParams.RecursionLevelsExceeded)
                        varParams.SuggestedX = child.PosX + 2;
                }
                if (!varParams.RecursionLevelsExceeded)
                {
                    // Restoring the suggestion lets the caller read back this vertex's starting
                    // slot; the parent overwrites it with PosX + 2 for the next sibling.
                    varParams.SuggestedX = mySuggestedX;
                    if (mChildren.Count > 0)
                        PosX = (mChildren[0].PosX + mChildren[mChildren.Count - 1].PosX) / 2;
                    // Recorded after the children, so this layer's rightmost reflects the vertex's
                    // final, centred slot.
                    varParams.RightMost[this.PosY] = this.PosX;

                    UpdateProgressAndCancellation(varParams);
                }
            }

            /// <summary>
            /// Converts slot and layer into pixel coordinates, visiting each vertex before its
            /// children. Example with both separations at 80, horizontal orientation, slot 3 and
            /// layer 2: x = 2*80 = 160 and y = 3*80/2 = 120.
            /// </summary>
            public void PreparePositionSubTree(Params varParams) //bottomup
            {
                double x = 0;
                double y = 0;

                int ix = 0;
                int iy = 0;

                if (varParams.Swap)
                {
                    x = PosY * varParams.SepY;
                    y = PosX * varParams.SepX / 2;
                }
                else
                {
                    x = PosX * varParams.SepX / 2;
                    y = PosY * varParams.SepY;
                }

                // The offsets are always 0 here, because DoLayout calls SetPositionParams(0, 0, 0)
                // before each root.
                ix = (int)Math.Round(x + varParams.OffX);
                iy = (int)Math.Round(y + varParams.OffY);

                this.FinalPosX = ix;
                this.FinalPosY = iy;

                foreach (VertexRecord child in this.Children)
                {
                    child.PreparePositionSubTree(varParams);
                }
            }

            /// <summary>
            /// Writes this vertex's centre into the layout, then handles each child in turn, so the
            /// whole subtree is placed in pre-order.
            /// </summary>
            public void DoPositionSubTree(Params varParams)
            {
                UpdateProgressAndCancellation(varParams);

                VertexGeometry geoParent = varParams.VisitedLayout[mVertex];
                geoParent.Center = new NgPoint(Math.Round(this.FinalPosX), Math.Round(this.FinalPosY));

                foreach (VertexRecord child in mChildren)
                {
                    child.DoPositionSubTree(varParams);
                    // The child's subtree is positioned before the corners are computed, since
                    // both ends' origins are read from the layout.
                    AddCorners(varParams, child);
                    UpdateProgressAndCancellation(varParams);
                }
            }

            /// <summary>
            /// Adds elbow bend points to the tree edge from this vertex to the child, halfway back
            /// toward the parent's layer. In horizontal mode both corners share x = child X -
            /// SepY/2, at the parent's and the child's Y respectively. Example: with SepY 80 and a
            /// child at X 160, both corners sit at X 120.
            /// </summary>
            private void AddCorners(Params varParams, VertexRecord child)
            {
                double x1 = 0;
                double x2 = 0;
                double y1 = 0;
                double y2 = 0;

                if (!varParams.AddCorners)
                    return;

                NgPoint parentOrigin = varParams.VisitedLayout.GetOrigin(this.Vertex);
                NgPoint childOrigin = varParams.VisitedLayout.GetOrigin(child.Vertex);
                if (varParams.Swap)
                {
                    x1 = childOrigin.X - varParams.SepY / 2;
                    x2 = childOrigin.X - varParams.SepY / 2;
                    y1 = parentOrigin.Y;
                    y2 = childOrigin.Y;
                }
                else
                {
                    y1 = childOrigin.Y - varParams.SepY / 2;
                    y2 = childOrigin.Y - varParams.SepY / 2;
                    x1 = parentOrigin.X;
                    x2 = childOrigin.X;
                }

                NgPoint corner1 = new NgPoint(Math.Round(x1), Math.Round(y1));
                NgPoint corner2 = new NgPoint(Math.Round(x2), Math.Round(y2));

                // If parent and child are aligned across the layer axis, no elbow is needed and at
                // most one bend is added.
                bool trivial = (varParams.Swap && (childOrigin.Y == parentOrigin.Y)) ||//parallel lines?
                    (!varParams.Swap && (childOrigin.X == parentOrigin.X));

                TEdge childToParent = child.ParentEdge;

                // Control points are kept in Vertex1-to-Vertex2 order. When the child is Vertex2,
                // the list becomes corner1, corner2 (parent side first); otherwise inserting
                // corner2 at 0 puts the child-side corner first.
                bool exchangeCorners = child.Vertex.Equals(childToParent.Vertex2);//orientation of the connection

                EdgeGeometry childConnection = varParams.VisitedLayout[childToParent];
                if (!trivial)
                {
                    childConnection.InsertControlPoint(0, corner1);
                    if (exchangeCorners)
                        childConnection.InsertControlPoint(1, corner2);
                    else
                        childConnection.InsertControlPoint(0, corner2);
                }
                else
                {
                    // With siblings present, a single bend at the shared mid-layer line keeps a
                    // straight edge aligned with its siblings' elbows.
                    if (mChildren.Count != 1) //only one child, no need for making right corners
                        childConnection.InsertControlPoint(0, corner1);
                }
            }

            /// <summary>
            /// Each call counts one step. The slot pass makes about two calls per vertex and the
            /// positioning pass about two more, hence the division by 4 to approach 100. Progress
            /// is reported only when the rounded percentage rises, and cancellation is checked on
            /// every call.
            /// </summary>
            private void UpdateProgressAndCancellation(Params varParams)
            {
                varParams.ProgressCount++;
                double nondoubleVertexCount = varParams.VertexCount;
                double nondoubleVerticesReady = varParams.ProgressCount;
                int progressForReport = (int)Math.Round(nondoubleVerticesReady / 4 / nondoubleVertexCount * 100);
                if (progressForReport > varParams.ProgressPercent)
                {
                    varParams.ProgressPercent = progressForReport;
                    varParams.ReportProgress();
                }

                varParams.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Builds the breadth-first tree from the roots and drives the three passes in order.
        /// </summary>
        private class HierarchyWorker
        {
            private AnbHierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> mOuterAlgorithm;
            private TGraph mVisitedGraph;

            List<VertexRecord> mRootObjects;
            Dictionary<TVertex, VertexRecord> mAllRecords;

            Dictionary<double, double> mRightMost;

            List<VertexRecord> mFrontier;
            int mLevelCount;

            public HierarchyWorker(AnbHierarchyLayoutAlgorithm<TGraph, TVertex, TEdge> outerAlgorithm)
            {
                mOuterAlgorithm = outerAlgorithm;
                mVisitedGraph = outerAlgorithm.VisitedGraph;

                mRootObjects = new List<VertexRecord>();
                mAllRecords = new Dictionary<TVertex, VertexRecord>();
                mFrontier = new List<VertexRecord>();

                mRightMost = new Dictionary<double, double>();

                mLevelCount = 0;
            }

            private void AddRoot(TVertex root)
            {
                VertexRecord newRoot = AddNewVertex(root);
                if (newRoot != null)
                    mRootObjects.Add(newRoot);
            }

            /// <summary>
            /// Returns null when the vertex already has a record, which is how duplicate roots,
            /// self-loops, parallel edges and already-reached vertices are skipped. A new record
            /// takes the current mLevelCount as its layer.
            /// </summary>
            public VertexRecord AddNewVertex(TVertex v)
            {
                VertexRecord newObj = null;
                if (!mAllRecords.ContainsKey(v))
                {
                    newObj = new VertexRecord(v);
                    mAllRecords.Add(newObj.Vertex, newObj);
                    newObj.PosY = mLevelCount;
                }
                return newObj;
            }

            /// <summary>
            /// Vertices not reachable from any root get no record and are never positioned or given
            /// corners.
            /// </summary>
            public void DoLayout(List<TVertex> roots) //makes tree layout, the graph should be connected 
            {
                if (roots.Count == 0)
                    return;

                foreach (TVertex root in roots)
                {
                    // Roots are added while mLevelCount is still 0, so they all sit on layer 0 in
                    // the order given.
                    AddRoot(root);
                }

                //at this point, RootObjects list contains the roots.
                //Next step, we'll go level by level and construct the tree

                mLevelCount = 0;
                mFrontier = MakeNewFrontier(mRootObjects);
                while (mFrontier.Count != 0)
                {
                    foreach (VertexRecord vertexObject in mFrontier)
                    {
                        // The parent always has a record, since it belonged to the previous
                        // frontier. Children are therefore appended in discovery order.
                        VertexRecord parent = mAllRecords[vertexObject.ParentVertex];
                        parent.AddChild(vertexObject);
                    }

                    mFrontier = MakeNewFrontier(mFrontier);
                }

                //now tree is built up completely. Now, step 1 of sugiyama is to set planar coordinates...
                {
                    Params varParams = new Params(mOuterAlgorithm, mRightMost);
                    {
                        // The suggestion is in slot units only, with no vertex sizes involved.
                        double suggestedX2 = 0; //rough graph does not consider vertex sizes
                        foreach (VertexRecord rootObject in mRootObjects)
                        {
                            if (!varParams.RecursionLevelsExceeded)
                            {
                                varParams.SetLayoutParams(suggestedX2, 0);
                                rootObject.LayoutSubTree(varParams);
                                varParams.GetLayoutParams(ref suggestedX2);
                            }
                        }

                        // Coordinates are computed and written only when the slot pass finished
                        // within the depth cap.
                        if (!varParams.RecursionLevelsExceeded)
                        {
                            foreach (VertexRecord rootObject in mRootObjects)
                            {
                                varParams.SetPositionParams(0, 0, 0);
                                rootObject.PreparePositionSubTree(varParams);
                            }

                            //step 1 finished, now we'll do positioning.
                            foreach (VertexRecord rootObject in mRootObjects)
                            {
                                varParams.SetPositionParams(0, 0, 0);
                                rootObject.DoPositionSubTree(varParams);
                                varParams.GetPositionParams();
                            }
                        }

                        // When the depth cap was hit, the layout is left unpositioned and this
                        // exception signals the too-deep tree.
                        if (varParams.RecursionLevelsExceeded)
                            throw new StackOverflowException("AnbHierarchyLayoutAlgorithm");
                    }
                }
            }

            /// <summary>
            /// Increments the level before creating records, so each new vertex gets the next layer
            /// index. For each vertex, the first edge in UEdges order that reaches it becomes its
            /// parent edge.
            /// </summary>
            private List<VertexRecord> MakeNewFrontier(List<VertexRecord> oldFrontier)
            {
                mLevelCount++;
                List<VertexRecord> newFrontier = new List<VertexRecord>();
                TVertex oldVertex;
                TVertex newVertex;
                VertexRecord newVertexObject;

                foreach (VertexRecord vertexObject in oldFrontier)
                {
                    oldVertex = vertexObject.Vertex;
                    foreach (TEdge e in mVisitedGraph.UEdges(oldVertex))
                    {
                        newVertex = mVisitedGraph.Opposite(e, oldVertex);
                        newVertexObject = AddNewVertex(newVertex);
                        if (newVertexObject != null)
                        {
                            newVertexObject.SetParent(oldVertex, e);
                            newFrontier.Add(newVertexObject);
                        }
                    }
                }
                return newFrontier;
            }
        }
    }
}
