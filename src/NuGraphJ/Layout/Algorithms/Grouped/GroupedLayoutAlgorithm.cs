using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Grouped
{
    /// <summary>
    /// Lays out the groups of a graph as small circles placed around one large circle.
    /// A group is a biconnected block of at least three vertices, that is vertices joined to each
    /// other by cycles; a vertex shared by several such blocks goes with the largest of them (the
    /// first found on a tie), and a vertex on no cycle is a group of its own.
    /// Neighbours on a group's circle are MinimumSeparation apart, and the circles are placed so
    /// that vertices of different groups stay at least MinimumSeparation apart. With
    /// UseCentralVertex the group holding CentralVertex sits at the centre and the others around
    /// it. With UseStructuralOrdering the vertices and groups follow depth-first discovery order,
    /// otherwise the comparer's order. Vertex sizes are not taken into account.
    /// </summary>
    public sealed class GroupedLayoutAlgorithm<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private double mMinimumSeparation;
        private bool mUseCentralVertex;
        private TVertex mCentralVertex;
        private bool mUseStructuralOrdering;
        private IComparer<TVertex> mVertexComparer;

        /// <exception cref="System.ArgumentNullException">Thrown if the vertex comparer is null.</exception>
        public GroupedLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout, IComparer<TVertex> vertexComparer,
            NgCancellationToken cancelToken)
            : base(visitedGraph, layout, cancelToken)
        {
            if (vertexComparer == null)
            {
                throw new ArgumentNullException("vertexComparer");
            }
            mMinimumSeparation = 80.0;
            mUseCentralVertex = false;
            mCentralVertex = default(TVertex);
            mUseStructuralOrdering = false;
            mVertexComparer = vertexComparer;
        }

        public double MinimumSeparation
        {
            get { return mMinimumSeparation; }
            set { mMinimumSeparation = value; }
        }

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

        public bool UseStructuralOrdering
        {
            get { return mUseStructuralOrdering; }
            set { mUseStructuralOrdering = value; }
        }

        protected override void InternalCompute()
        {
            VisitedLayout.ClearEdgePaths(VisitedGraph.Edges);
            if (VisitedGraph.VertexCount > 0)
            {
                PlaceGroups(FindGroups());
            }
            VisitedLayout.DistributeLabelsOnLongestSegment(VisitedGraph.Edges);
        }

        /// <summary>
        /// Returns the groups, each in vertex order, in group order.
        /// </summary>
        private List<List<TVertex>> FindGroups()
        {
            var blocks = new BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph);
            blocks.Compute();

            // the vertices of each block
            var blockVertices = new List<HashSet<TVertex>>();
            for (int i = 0; i < blocks.ComponentCount; i++)
            {
                blockVertices.Add(new HashSet<TVertex>());
            }
            foreach (KeyValuePair<TEdge, int> pair in blocks.EdgeComponents)
            {
                // a self-loop at a vertex in no block has no block either
                if (pair.Value >= 0)
                {
                    blockVertices[pair.Value].Add(pair.Key.Vertex1);
                    blockVertices[pair.Value].Add(pair.Key.Vertex2);
                }
            }

            // each vertex goes to its largest block of at least three vertices
            var vertexBlock = new Dictionary<TVertex, int>();
            for (int i = 0; i < blockVertices.Count; i++)
            {
                if (blockVertices[i].Count < 3)
                {
                    continue;
                }
                foreach (TVertex v in blockVertices[i])
                {
                    int current;
                    if (!vertexBlock.TryGetValue(v, out current) || blockVertices[current].Count < blockVertices[i].Count)
                    {
                        vertexBlock[v] = i;
                    }
                }
            }

            List<TVertex> ordered = new List<TVertex>(VisitedGraph.Vertices);
            Collections.NgList.Sort<TVertex>(ordered, mVertexComparer);
            if (mUseStructuralOrdering)
            {
                var discovery = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
                var dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph);
                VertexAction<TVertex> discover = delegate(TVertex v) { discovery[v] = discovery.Count; };
                dfs.AddDiscoverVertexObserver(discover);
                // the search starts from the first vertex in comparer order
                dfs.Compute(ordered[0]);
                dfs.RemoveDiscoverVertexObserver(discover);
                ordered.Sort(delegate(TVertex v1, TVertex v2) { return discovery[v1] - discovery[v2]; });
            }

            // groups come in the order of their first vertex
            var groups = new List<List<TVertex>>();
            var blockGroup = new Dictionary<int, List<TVertex>>();
            foreach (TVertex v in ordered)
            {
                int block;
                List<TVertex> group;
                if (!vertexBlock.TryGetValue(v, out block) || !blockGroup.TryGetValue(block, out group))
                {
                    group = new List<TVertex>();
                    groups.Add(group);
                    if (vertexBlock.ContainsKey(v))
                    {
                        blockGroup.Add(block, group);
                    }
                }
                group.Add(v);
            }
            return groups;
        }

        /// <summary>
        /// Each group's circle, widened by half the separation, gets a wedge of the large circle
        /// in proportion to its size, and the large circle is made big enough for every circle to
        /// lie inside its wedge and clear of the central group.
        /// </summary>
        private void PlaceGroups(List<List<TVertex>> groups)
        {
            List<TVertex> centralGroup = null;
            if (mUseCentralVertex)
            {
                centralGroup = groups.Find(delegate(List<TVertex> g) { return g.Contains(mCentralVertex); });
            }
            var ring = new List<List<TVertex>>(groups);
            ring.Remove(centralGroup);
            if (centralGroup == null && ring.Count == 1)
            {
                centralGroup = ring[0];
                ring.Clear();
            }

            double centralExtent = 0.0;
            if (centralGroup != null)
            {
                centralExtent = GroupRadius(centralGroup.Count) + 0.5 * mMinimumSeparation;
                PlaceGroup(centralGroup, new NgPoint(0.0, 0.0), 0.0);
            }

            double totalExtent = 0.0;
            foreach (List<TVertex> group in ring)
            {
                totalExtent += GroupRadius(group.Count) + 0.5 * mMinimumSeparation;
            }
            double radius = 0.0;
            foreach (List<TVertex> group in ring)
            {
                double extent = GroupRadius(group.Count) + 0.5 * mMinimumSeparation;
                radius = Math.Max(radius, centralExtent + extent);
                if (ring.Count > 1)
                {
                    double wedge = 2.0 * Math.PI * extent / totalExtent;
                    radius = Math.Max(radius, extent / Math.Sin(0.5 * wedge));
                }
            }

            double theta = 0.0;
            foreach (List<TVertex> group in ring)
            {
                double wedge = 2.0 * Math.PI * (GroupRadius(group.Count) + 0.5 * mMinimumSeparation) / totalExtent;
                double angle = theta + 0.5 * wedge;
                // the circle starts with the vertex facing the centre
                PlaceGroup(group, new NgPoint(radius * Math.Sin(angle), radius * Math.Cos(angle)), angle + Math.PI);
                theta += wedge;
            }
        }

        /// <summary>
        /// The radius of a circle of count vertices with neighbours MinimumSeparation apart; 0 for
        /// a single vertex.
        /// </summary>
        private double GroupRadius(int count)
        {
            return (count < 2 ? 0.0 : 0.5 * mMinimumSeparation / Math.Sin(Math.PI / count));
        }

        private void PlaceGroup(List<TVertex> group, NgPoint centre, double startAngle)
        {
            double radius = GroupRadius(group.Count);
            for (int i = 0; i < group.Count; i++)
            {
                double angle = startAngle + 2.0 * Math.PI * i / group.Count;
                VisitedLayout.SetCenter(group[i], centre.X + radius * Math.Sin(angle), centre.Y + radius * Math.Cos(angle));
            }
        }
    }
}
