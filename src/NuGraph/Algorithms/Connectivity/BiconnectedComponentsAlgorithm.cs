/*
 * Splits an undirected graph into biconnected blocks using the low-number method driven by
 * depth-first search events. The discover, tree-edge and back-edge handlers record DFS numbers,
 * low numbers, parent edges and an edge stack. The finish handler uses this state to fill the
 * edge-to-block map. Afterwards, each vertex still unassigned takes the block of one of its edges,
 * and self-loops, which are kept off the stack, are given a block last. Connected components are
 * numbered as well when a dictionary is supplied.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
    public sealed partial class BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Incremented at each DFS start vertex, so connected components are numbered from 1.
        /// </summary>
        private int mConnectedComponentCount;
        /// <summary>
        /// Optional output; when null, per-vertex connected components are not recorded.
        /// </summary>
        private IDictionary<TVertex, int> mConnectedComponents;
        private int mComponentCount;
        private IDictionary<TEdge, int> mEdgeComponents;
        /// <summary>
        /// Starts at -2 for every vertex, meaning not yet assigned.
        /// </summary>
        private IDictionary<TVertex, int> mVertexComponents;
        /// <summary>
        /// Last DFS number handed out; the first vertex discovered gets 1.
        /// </summary>
        private int mDfsIndex;
        Dictionary<TVertex, int> mLowNum;
        Dictionary<TVertex, int> mDfsNum;
        /// <summary>
        /// Tree edge by which each vertex was reached; default for DFS roots.
        /// </summary>
        Dictionary<TVertex, TEdge> mParentEdge;
        Stack<TEdge> mEdgeStack;
        /// <summary>
        /// Reset at each DFS start vertex.
        /// </summary>
        int mRootChildCount;
        /// <summary>
        /// Loops are collected here instead of being pushed on mEdgeStack, and are given blocks
        /// after the search.
        /// </summary>
        List<TEdge> mSelfLoops;

        public BiconnectedComponentsAlgorithm(TGraph g)
            : this(g, new Dictionary<TEdge, int>(), new Dictionary<TVertex, int>())
        {
        }
        public BiconnectedComponentsAlgorithm(TGraph g, IDictionary<TEdge, int> edgeComponents)
            : this(g, edgeComponents, new Dictionary<TVertex, int>()) { }

        public BiconnectedComponentsAlgorithm(TGraph g, IDictionary<TEdge, int> edgeComponents, IDictionary<TVertex, int> vertexComponents)
            : this(null, g, edgeComponents, vertexComponents)
        {
        }

        public BiconnectedComponentsAlgorithm(IComputationComponent host, TGraph g,
            IDictionary<TEdge, int> edgeComponents,
            IDictionary<TVertex, int> vertexComponents)
            : base(host, g)
        {
            // Both maps are caller-owned outputs and are cleared at the start of each compute.
            if (edgeComponents == null)
                throw new ArgumentNullException("edgeComponents");
            if (vertexComponents == null)
                throw new ArgumentNullException("vertexComponents");

            this.mComponentCount = 0;
            this.mEdgeComponents = edgeComponents;
            this.mVertexComponents = vertexComponents;

            this.mConnectedComponentCount = 0;
            this.mConnectedComponents = null;
        }



        public int ComponentCount
        {
            get { return this.mComponentCount; }
        }

        public IDictionary<TEdge, int> EdgeComponents
        {
            get { return this.mEdgeComponents; }
        }

        public IDictionary<TVertex, int> VertexComponents
        {
            get { return this.mVertexComponents; }
        }

        public IDictionary<TVertex, int> Components
        {
            get { return this.VertexComponents; }
        }

        public int ConnectedComponentCount
        {
            get { return this.mConnectedComponentCount; }
        }

        public IDictionary<TVertex, int> ConnectedComponents
        {
            get { return this.mConnectedComponents; }
            set { this.mConnectedComponents = value; }
        }

        protected override void InternalCompute()
        {
            // An empty graph clears earlier results and returns at once.
            if (VisitedGraph.VertexCount == 0)
            {
                this.mComponentCount = 0;
                this.mEdgeComponents.Clear();
                this.mVertexComponents.Clear();
                this.mConnectedComponentCount = 0;
                if (this.mConnectedComponents != null) mConnectedComponents.Clear();
                return;
            }

            TVertex root;
            if (!this.TryGetRootVertex(out root))
                root = GraphUtilities.FirstVertex(this.VisitedGraph);

            this.mComponentCount = 0;
            this.mEdgeComponents.Clear();
            this.mVertexComponents.Clear();
            // The -2 sentinel lets the pass after the DFS tell unassigned vertices from assigned
            // ones.
            foreach (TVertex v in VisitedGraph.Vertices)
                this.mVertexComponents[v] = -2;

            this.mConnectedComponentCount = 0;
            if (this.mConnectedComponents != null) mConnectedComponents.Clear();

            this.mDfsIndex = 0;
            this.mLowNum = new Dictionary<TVertex, int>();
            this.mDfsNum = new Dictionary<TVertex, int>();
            this.mParentEdge = new Dictionary<TVertex, TEdge>();
            this.mEdgeStack = new Stack<TEdge>();
            this.mSelfLoops = new List<TEdge>();

            DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph);
            dfs.StartVertex += StartVertex;
            dfs.DiscoverVertex += DiscoverVertex;
            dfs.TreeEdge += TreeEdge;
            dfs.BackEdge += BackEdge;
            dfs.FinishVertex += FinishVertex;

            dfs.Compute(root);

            // Each unassigned vertex takes the block of the first edge met in dictionary order. A
            // vertex in several blocks keeps any value it was given during the search.
            foreach(KeyValuePair<TEdge, int> pair in this.mEdgeComponents)
            {
                TEdge edge = pair.Key; int cc = pair.Value;
                TVertex vertex1 = this.VisitedGraph.Source(edge);
                if(this.mVertexComponents[vertex1]==-2)
                    this.mVertexComponents[vertex1]=cc;
                TVertex vertex2 = this.VisitedGraph.Target(edge);
                if(this.mVertexComponents[vertex2]==-2)
                    this.mVertexComponents[vertex2] = cc;
            }
            // Runs after vertex assignment, because loops are resolved through their vertex's
            // entry.
            this.AssignSelfLoopsToBlocks();
        }

        /// <summary>
        /// Returns default(TVertex) for a root, which has no parent edge.
        /// </summary>
        private TVertex ParentVertex(TVertex u)
        {
            TVertex v = default(TVertex);
            TEdge e = this.mParentEdge[u];
            if (e != null)
                v = GraphUtilities.Opposite(e, u);
            return v;
        }
        private bool IsRoot(TVertex u)
        {
            TEdge e = this.mParentEdge[u];
            return (e == null);
        }

        private void StartVertex(TVertex u)
        {
            // A default parent edge marks u as a DFS root for IsRoot and ParentVertex.
            this.mParentEdge[u] = default(TEdge);
            this.mRootChildCount = 0;
            ++this.mConnectedComponentCount;
        }
        private void DiscoverVertex(TVertex u)
        {
            // Pre-increments the counter so DFS numbers start at 1; the low number starts equal to
            // the vertex's own DFS number.
            this.mDfsNum[u] = this.mDfsIndex = this.mDfsIndex + 1;
            this.mLowNum[u] = this.mDfsNum[u];
            if (this.mConnectedComponents != null)
                this.mConnectedComponents[u] = this.mConnectedComponentCount;
        }
        private void TreeEdge(TVertex s, TEdge e)
        {
            TVertex t = GraphUtilities.Opposite(e, s);
            this.mEdgeStack.Push(e);
            this.mParentEdge[t] = e;
        }
        private void BackEdge(TVertex s, TEdge e)
        {
            TVertex t = GraphUtilities.Opposite(e, s);
            if (s.Equals(t))
            {
                this.mSelfLoops.Add(e);
            }
            else if (!e.Equals(this.mParentEdge[s]))
            {
                // The parent edge itself is ignored, but a second edge parallel to it is a real
                // back edge, so a doubled edge forms its own block. The low number can only fall
                // to the ancestor's DFS number.
                this.mEdgeStack.Push(e);
                this.mLowNum[s] = Math.Min(this.mLowNum[s],this.mDfsNum[t]);
            }
        }
        /// <summary>
        /// A loop takes its vertex's block. When that entry is -1, it takes the block of the first
        /// non-loop edge at the vertex. A vertex whose only edges are loops still holds -2, so its
        /// loops get -2.
        /// </summary>
        private void AssignSelfLoopsToBlocks()
        {
            foreach (TEdge e in this.mSelfLoops)
            {
                TVertex v = e.Vertex1;
                int c = this.mVertexComponents[v];
                if (c == -1)
                {
                    IEnumerable<TEdge> edges = GraphUtilities.GetNonLoops<TVertex, TEdge>(this.VisitedGraph.UEdges(v));
                    foreach (TEdge edge in edges)
                    {
                        c = this.mEdgeComponents[edge];
                        break;
                    }
                }
                this.mEdgeComponents[e] = c;
            }
        }
    }
}
