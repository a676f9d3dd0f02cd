using System;
using System.Collections.Generic;
using System.Collections;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Circular 
{
    /// <summary>
    /// A very simple class that packages a call to the method
    /// CircularLayout.
    /// </summary>
    public sealed class CircularLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>, Graphs.Concepts.IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : Graphs.Concepts.IEdge<TVertex>
    {
        public CircularLayoutAlgorithm(TGraph visitedGraph, 
            Layout<TVertex, TEdge> layout, IComparer<TVertex> vertexComparer)
            : this(visitedGraph, layout, vertexComparer, Computations.NgCancellationToken.None)
        {            
        }

        /// <summary>
        /// Constructs a new circular layout algorithm with the given graph
        /// and the layout object.
        /// </summary>
        /// <param name="visitedGraph">A directed or undirected
        /// graph to circularly layout.</param>
        /// <param name="layout">Layout object that holds this layout.
        /// </param>
        /// <param name="vertexComparer">A first-class IComparer object used
        /// to sort the vertices of the graph into some convenient order.
        /// </param>
        /// <exception cref="System.ArgumentNullException">Thrown if the
        /// vertex comparer is null.</exception>
        public CircularLayoutAlgorithm(TGraph visitedGraph, 
            Layout<TVertex, TEdge> layout, IComparer<TVertex> vertexComparer,
            Computations.NgCancellationToken cancelToken)
            : base(visitedGraph, layout, cancelToken)
        {
            // The default of 80 is the spacing between neighbours on the ring, in layout units.
            mMinimumSeparation = 80.0;
            mUseCentralVertex = false;
            mCentralVertex = default(TVertex);
            mUseDoubleRings = false;
            mUseStructuralOrdering = false;
            mVertexComparer = vertexComparer;
            // The comparer is stored before the null check, but the throw still stops
            // construction.
            if (vertexComparer == null)
            {
                throw new ArgumentNullException("vertexComparer");
            }

        }

        // Algorithm's basic property members.
        public double MinimumSeparation
        {
            get { return mMinimumSeparation; }
            set {mMinimumSeparation = value; }
        }

        // Extended algorithm property members.
        public TVertex CentralVertex
        {
            get { return mCentralVertex; }
            set { mCentralVertex = value; }
        }

        public bool UseCentralVertex
        {
            get { return mUseCentralVertex; }
            set { mUseCentralVertex = value; }
        }

        public bool UseDoubleRings
        {
            get { return mUseDoubleRings; }
            set { mUseDoubleRings = value; }
        }

        public bool UseStructuralOrdering
        {
            get { return mUseStructuralOrdering; }
            set { mUseStructuralOrdering = value; }
        }

        /// <summary>
        /// Pefrom the circular layout in one simple function.
        /// </summary>
        protected override void InternalCompute() {

            // Old edge paths are cleared first so edges are redrawn as straight lines between the
            // new vertex centres.
            VisitedLayout.ClearEdgePaths(VisitedGraph.Edges);
            DoCircularLayout();
            // Labels are placed only after every vertex has its final position.
            VisitedLayout.DistributeLabelsOnLongestSegment(VisitedGraph.Edges);
        }

        /// <summary>
        /// Computes the circular layout of vertices in a graph.
        /// This method is very simple, and doesn't deal well with many
        /// special cases. In particular it:
        /// <list type="bullet">
        /// <item>
        /// <description>
        /// It doesn't compute the size needed for each vertex to be displayed
        /// fully on the screen.
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        /// It treats all vertices equally. That is the radius of the
        /// circle is derived from the minimum separation only.
        /// </description>
        /// </item>
        /// <item>
        /// <description>
        /// It doesn't do anything special for cycles (but works right
        /// anyway.
        /// </description>
        /// </item>
        /// </list>
        /// </summary>
        private void DoCircularLayout()
        {
            int numSegments;
            double separation;
            double minSegmentLength;
            double segmentLength;

            double theta;
            double thetaIncrement;

            double startRadius;
            double innerRadius;
            double outerRadius;

            double arcCircumference = 2.0 * Math.PI;

            List<TVertex> sortedVertices;
            DFSComparer dfsComparer;

            TGraph graph = VisitedGraph;

            numSegments = graph.VertexCount;
            // The central vertex sits at the origin, so it takes no slot on the ring.
            if (mUseCentralVertex) --numSegments;
            separation = this.mMinimumSeparation / 2.0;
            // With two rings, each angular slot holds one vertex on each ring. For example, 10
            // vertices give (10 + 1) / 2 = 5 slots, and an odd count rounds up.
            numSegments = mUseDoubleRings
                ? (numSegments + 1) / 2 : numSegments;
            
            // Segment length refers to the distance furthest pair of vertices
            // will be next to one another.
            segmentLength = numSegments * this.mMinimumSeparation
                / arcCircumference;

            // The minSegmentLength is a constant that would be as small
            // as possible, but could be useful to set to the diameter of
            // a screen if much zooming is to be expected.
            minSegmentLength = Math.Floor(segmentLength / separation)
                * separation;
            // The radius is rounded up to a whole multiple of half the separation. For example,
            // floor(127.3 / 40) × 40 = 120, which is below 127.3, so the radius becomes 160.
            if (minSegmentLength < segmentLength)
                minSegmentLength += separation;
            // Makes sure the radius is at least half a separation, even for an empty or one-vertex
            // graph where segmentLength is 0.
            while (minSegmentLength < separation)
                minSegmentLength += separation;

            // Divide-up space around circle uniformly
            if (mUseDoubleRings)
            {
                // The second ring lies one full separation outside the first. For example, with 10
                // vertices the rings have radii 80 and 160.
                outerRadius = innerRadius = startRadius = minSegmentLength;
                innerRadius += mMinimumSeparation;
                // Halving the step puts consecutive vertices on alternate rings, 36° apart for 5
                // slots, so each ring's vertices end up a full slot apart.
                thetaIncrement = 0.5 * (numSegments > 0
                    ? arcCircumference / numSegments : 0.0);
            }
            else
            {
                innerRadius = outerRadius = startRadius = minSegmentLength;
                // For example, 10 vertices give a step of 2π / 10, which is 36°. The zero guard
                // avoids dividing by zero when the only vertex is the central one.
                thetaIncrement = (numSegments > 0
                    ? arcCircumference / numSegments : 0.0);
            }

            // Lay out the vertices
            sortedVertices = new List<TVertex>(VisitedGraph.Vertices);
            if (this.mUseStructuralOrdering)
            {
                // Structural ordering keeps each connected component together on the ring, in
                // depth-first order.
                dfsComparer = new DFSComparer(VisitedGraph,
                    this.mVertexComparer);
                Collections.NgList.Sort<TVertex>(sortedVertices, dfsComparer);
            }
            else
            {
                Collections.NgList.Sort<TVertex>(sortedVertices,
                    this.mVertexComparer);
            }
            theta = 0.0;
            double xOffset, yOffset;
            xOffset = yOffset = 0.0;
            foreach (TVertex v in sortedVertices)
            {
                // A vertex equal to CentralVertex is pinned at the origin only when
                // UseCentralVertex is set.
                if (this.mUseCentralVertex && v.Equals(this.mCentralVertex))
                {
                    // Fix 'central vertex' at the origin
                    SetVertexXY(v, xOffset, yOffset);
                }
                else
                {
                    // Place the vertex on the circle
                    SetVertexXY(v, xOffset + outerRadius * Math.Sin(theta),
                        yOffset + outerRadius * Math.Cos(theta));

                    theta += thetaIncrement;
                    if (mUseDoubleRings)
                    {
                        // This alternates between the two radii after every ring vertex. It has no
                        // effect with a single ring, because both radii are equal.
                        outerRadius = (outerRadius == startRadius
                            ? innerRadius : startRadius);
                    }
                }                
            }
        }

        private void SetVertexXY(TVertex v, double x, double y)
        {
            VertexGeometry g = VisitedLayout.Geometry(v);
            g.CenterX = x;
            g.CenterY = y;
        }

        /// <summary>
        /// Orders vertices by ascending component size. Within a component, vertices follow
        /// depth-first discovery order. Components of equal size are ordered by applying the
        /// supplied comparer to their first (root) vertices.
        /// </summary>
        private class DFSComparer : IComparer<TVertex>
        {
            public DFSComparer(TGraph visitedGraph,
                IComparer<TVertex> vertexComparer)
            {
                _visitedGraph = visitedGraph;
                _vertexComparer = vertexComparer;
                // The search runs once, in the constructor, so the comparer reflects the graph as
                // it was at construction time.
                DoDfs();
            }

            public int Compare(TVertex v1, TVertex v2)
            {
                int result = 0;
                try
                {
                    // A vertex that was not in the graph during the search makes this lookup
                    // throw, and the catch below then treats the pair as equal.
                    int v1CompNum = _compNum[v1];
                    int v2CompNum = _compNum[v2];
                    // The difference cannot overflow because component sizes never exceed the
                    // vertex count.
                    result = _compSize[v1CompNum] - _compSize[v2CompNum];
                    if (result == 0)
                    {
                        if (v1CompNum == v2CompNum)
                        {
                            result = _dfsNum[v1] - _dfsNum[v2];
                        }
                        else
                        {
                            result = _vertexComparer.Compare(_compVertex[v1CompNum], _compVertex[v2CompNum]);
                        }
                    }
                }
                catch (Exception exc)
                {
                    string dummy = exc.Message;
                    result = 0;
                }
                return result;
            }

            private void DoDfs()
            {
                _dfsIndex = 0;
                _dfsNum = new Dictionary<TVertex, int>(_visitedGraph.VertexCount);
                _compNum = new Dictionary<TVertex, int>(_visitedGraph.VertexCount);
                _compIndex = -1;
                _compSize = new List<int>();
                _compVertex = new List<TVertex>();
                
                _startVertexAction = new Graphs.VertexAction<TVertex>(this.StartVertex);
                _discoverVertexAction = new Graphs.VertexAction<TVertex>(this.DiscoverVertex);
                Graphs.Algorithms.Search.DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = null;
                try
                {
                    dfs = new Graphs.Algorithms.Search.DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(_visitedGraph);
                    dfs.AddStartVertexObserver(_startVertexAction);
                    dfs.AddDiscoverVertexObserver(_discoverVertexAction);
                    // Compute visits every vertex and starts a new tree at each undiscovered one,
                    // so each StartVertex call opens a new component.
                    dfs.Compute();
                }
                finally
                {
                    if (dfs != null)
                    {
                        // The observers are detached even if the search throws, so the search
                        // holds no delegates into this comparer.
                        dfs.RemoveStartVertexObserver(_startVertexAction);
                        dfs.RemoveDiscoverVertexObserver(_discoverVertexAction);
                    }
                }
            }

            private void StartVertex(TVertex u)
            {
                // The index starts at -1, so the first component gets number 0, matching its
                // position in _compSize and _compVertex.
                _compIndex++;
                _compSize.Add(0);
                _compVertex.Add(u);
            }

            private void DiscoverVertex(TVertex u) {
                // A single counter is shared across all components, so discovery numbers are
                // unique graph-wide. Within one component, they still order vertices by when they
                // were reached.
                _dfsNum[u] = _dfsIndex++;
                _compNum[u] = _compIndex;
                _compSize[_compIndex] = _compSize[_compIndex] + 1;
            }

            private TGraph _visitedGraph;
            private IComparer<TVertex> _vertexComparer;
            private Dictionary<TVertex, int> _dfsNum;
            private Dictionary<TVertex, int> _compNum;
            private int _compIndex;
            private int _dfsIndex;
            private List<int> _compSize;
            private List<TVertex> _compVertex;
            private Graphs.VertexAction<TVertex> _startVertexAction;
            private Graphs.VertexAction<TVertex> _discoverVertexAction;
        }

        private double mMinimumSeparation;
        private bool mUseCentralVertex;
        private TVertex mCentralVertex;
        private bool mUseDoubleRings;
        private bool mUseStructuralOrdering;
        private IComparer<TVertex> mVertexComparer;
    }
}
