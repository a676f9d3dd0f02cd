/*
 * Computes betweenness centrality for vertices, and optionally edges, by splitting the graph into
 * biconnected blocks joined at articulation vertices and running a shortest-path accumulation
 * inside each block alone. BuildBlockArticTree links Block and Artic objects into a tree, and
 * CalculateBeyonds roots that tree at one block per connected piece and counts the vertices lying
 * beyond each articulation vertex. ComputeCentralities then walks the tree depth first, computing
 * each block and re-rooting those counts with AdjustBeyonds around every step. Inside a block, an
 * articulation vertex thereby stands for the vertices behind it. Scores are added into the
 * caller's dictionaries, which are zeroed first and halved at the end for undirected graphs.
 */
namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// The graph type must offer vertex and edge lists plus undirected adjacency (AdjEdges and
    /// Opposite), which the block decomposition and the per-block searches both rely on.
    /// </summary>
    public class BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Algorithms.GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>
    {
        /// <summary>
        /// Optional edge length. When it is null, the blocks use a breadth-first search on hop
        /// counts; otherwise they use a priority-queue search on summed lengths.
        /// </summary>
        private readonly System.Func<TEdge, double> mEdgeLength;
        /// <summary>
        /// Optional edge weight. It multiplies shortest-path counts and dependency shares, and a
        /// null function acts as weight 1 for every edge.
        /// </summary>
        private readonly System.Func<TEdge, double> mEdgeWeight;
        /// <summary>
        /// Caller-supplied output for vertex scores, written in place. The constructor sets an
        /// entry of 0 for every vertex of the graph.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<TVertex, double> mCentrality;
        /// <summary>
        /// Optional output for edge scores; when it is null, edge accumulation is skipped
        /// everywhere.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<TEdge, double> mEdgeCentrality;
        public System.Func<TEdge, double> EdgeLengths
        {
            get
            {
                return mEdgeLength;
            }
        }
        public System.Func<TEdge, double> EdgeWeights
        {
            get
            {
                return mEdgeWeight;
            }
        }
        /// <summary>
        /// Returns the dictionary passed to the constructor. It holds partial sums while the
        /// computation runs, and the undirected halving is applied only at its end.
        /// </summary>
        public System.Collections.Generic.IDictionary<TVertex, double> VertexCentralities
        {
            get
            {
                return mCentrality;
            }
        }
        /// <summary>
        /// Null when no edge dictionary was given to the constructor.
        /// </summary>
        public System.Collections.Generic.IDictionary<TEdge, double> EdgeCentralities
        {
            get
            {
                return mEdgeCentrality;
            }
        }
        /// <summary>
        /// Gives vertex scores only, with hop-count distances, unit weights and no cancellation.
        /// </summary>
        public BlockBetweennessCentralityAlgorithm(TGraph visitedGraph, System.Collections.Generic.IDictionary<TVertex, double> centrality) : this(visitedGraph, centrality, null, null, null, i2.Notebook.NuGraphJ.Computations.NgCancellationToken.None)
        {
        }
        /// <summary>
        /// Adds edge scores, still with hop-count distances and unit weights.
        /// </summary>
        public BlockBetweennessCentralityAlgorithm(TGraph visitedGraph, System.Collections.Generic.IDictionary<TVertex, double> centrality, System.Collections.Generic.IDictionary<TEdge, double> edgeCentrality) : this(visitedGraph, centrality, edgeCentrality, (System.Func<TEdge, double>)null, (System.Func<TEdge, double>)null, i2.Notebook.NuGraphJ.Computations.NgCancellationToken.None)
        {
        }
        /// <summary>
        /// Gives weighted or length-based vertex scores without edge scores.
        /// </summary>
        public BlockBetweennessCentralityAlgorithm(TGraph visitedGraph, System.Collections.Generic.IDictionary<TVertex, double> centrality, System.Func<TEdge, double> edgeLength, System.Func<TEdge, double> edgeWeight) : this(visitedGraph, centrality, null, edgeLength, edgeWeight, i2.Notebook.NuGraphJ.Computations.NgCancellationToken.None)
        {
        }
        public BlockBetweennessCentralityAlgorithm(TGraph visitedGraph, System.Collections.Generic.IDictionary<TVertex, double> centrality, System.Collections.Generic.IDictionary<TEdge, double> edgeCentrality, System.Func<TEdge, double> edgeLength, System.Func<TEdge, double> edgeWeight) : this(visitedGraph, centrality, edgeCentrality, edgeLength, edgeWeight, i2.Notebook.NuGraphJ.Computations.NgCancellationToken.None)
        {
        }
        /// <summary>
        /// Main constructor; the other constructors forward here with NgCancellationToken.None.
        /// </summary>
        public BlockBetweennessCentralityAlgorithm(TGraph visitedGraph, System.Collections.Generic.IDictionary<TVertex, double> centrality, System.Collections.Generic.IDictionary<TEdge, double> edgeCentrality, System.Func<TEdge, double> edgeLength, System.Func<TEdge, double> edgeWeight, i2.Notebook.NuGraphJ.Computations.NgCancellationToken cancelToken) : base(visitedGraph, cancelToken)
        {
            this.mEdgeLength = edgeLength;
            this.mEdgeWeight = edgeWeight;
            // Only the vertex dictionary is required; edge lengths, weights and the edge
            // dictionary may each be null.
            if (centrality == null) {
                throw new System.ArgumentNullException("centrality");
            }
            this.mCentrality = centrality;
            this.mEdgeCentrality = edgeCentrality;
            // The accumulation uses += on dictionary entries, which reads each entry first. Every
            // vertex, and every edge reached through AdjEdges, therefore needs a starting 0 before
            // computing.
            this.SetZeroCentralities();
        }
        /// <summary>
        /// Builds the block tree once, then handles one connected piece per unprocessed block.
        /// Counting beyonds roots the tree at that block, and the recursive computation marks every
        /// block it reaches as processed, so later blocks of the same piece are skipped.
        /// Cancellation is checked between the phases.
        /// </summary>
        protected override void InternalCompute()
        {
            i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper helper = new i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper(this);
            System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic> list = null;
            // list receives the articulation records. list2 holds one block per biconnected
            // component, in component-index order.
            System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block> list2 = this.BuildBlockArticTree(out list);
            this.ThrowIfCancellationRequested();
            // Progress needs the articulation list because an articulation vertex is a search
            // source once in each of its blocks.
            helper.InitialiseProgress(this.VisitedGraph, list);
            foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block current in list2) {
                if (!current.Processed) {
                    // A null previous articulation vertex makes this block the root, so every
                    // articulation vertex in the piece gets its beyond count relative to it.
                    this.CalculateBeyonds(current, null);
                    this.ThrowIfCancellationRequested();
                    this.ComputeCentralities(current, null, helper);
                    this.ThrowIfCancellationRequested();
                }
            }
            // Runs once, after all pieces are done, when both directions of each pair have been
            // summed.
            this.AdjustUndirectedCentralities();
        }
        /// <summary>
        /// Turns the biconnected components into Block objects and articulation records linked both
        /// ways. A vertex whose component is -1 becomes an Artic and joins the block of every edge
        /// at it; a vertex with a component index joins only that block. Example: on path a–b–c the
        /// components are {a,b} and {b,c}, b is marked -1, and each block ends up holding b as an
        /// articulation record plus its other end.
        /// </summary>
        private System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block> BuildBlockArticTree(out System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic> artics)
        {
            i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity.BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge> biconnectedComponentsAlgorithm = new i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity.BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(this.VisitedGraph);
            biconnectedComponentsAlgorithm.Compute();
            int componentCount = biconnectedComponentsAlgorithm.ComponentCount;
            System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block> list = new System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block>(componentCount);
            for (int i = 0; i < componentCount; i++) {
                list.Add(new i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block(this.VisitedGraph, this.mEdgeLength, this.mEdgeWeight, this.mCentrality, this.mEdgeCentrality));
            }
            artics = new System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic>();
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TVertex, int>> vertexComponents = biconnectedComponentsAlgorithm.VertexComponents;
            foreach (System.Collections.Generic.KeyValuePair<TVertex, int> current in vertexComponents) {
                TVertex key = current.Key;
                int value = current.Value;
                // Here -1 marks an articulation vertex, which lies in more than one component and
                // so has no single index.
                if (value == -1) {
                    i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic artic = new i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic(key);
                    artics.Add(artic);
                    TGraph visitedGraph = this.VisitedGraph;
                    // The blocks of an articulation vertex are found through the components of its
                    // edges. Several edges into one block cause no harm, because AddArtic ignores
                    // repeats.
                    foreach (TEdge current2 in visitedGraph.AdjEdges(key)) {
                        int index = biconnectedComponentsAlgorithm.EdgeComponents[current2];
                        list[index].AddArtic(artic);
                    }
                }
                // A vertex with no edges keeps -2 and lies in no block; its centrality stays 0.
                else if (value >= 0) {
                    // A non-articulation vertex belongs to one component, so all of its edges lie
                    // in this block; Block.AdjEdges relies on this when it skips filtering.
                    list[value].AddVertex(key);
                }
            }
            return list;
        }
        /// <summary>
        /// Counts, for the part of the tree below this block (away from previousArtic), how many
        /// vertices lie beyond each articulation vertex and beyond the block. It returns the
        /// block's vertices plus its beyonds. Example: for path a–b–c rooted at {a,b}, the call on
        /// {b,c} returns 2, b's beyond is 2 − 1 = 1, {a,b}'s beyond is 1, and the root call returns
        /// 3, the size of the piece.
        /// </summary>
        private int CalculateBeyonds(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block block, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic previousArtic)
        {
            int num = 0;
            foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic current in block.Artics) {
                // Skipping the articulation vertex we came through keeps the recursion moving away
                // from the root, so each block is visited once.
                if (!object.ReferenceEquals(current, previousArtic)) {
                    int num2 = 0;
                    foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block current2 in current.Blocks) {
                        if (!object.ReferenceEquals(current2, block)) {
                            // Each sub-block's result includes the shared articulation vertex
                            // itself, which is a member of both blocks; the −1 removes it.
                            num2 += this.CalculateBeyonds(current2, current) - 1;
                        }
                    }
                    current.BeyondCount = num2;
                    num += num2;
                }
            }
            // This count excludes the block's own vertices and everything behind previousArtic. It
            // is the number of extra targets that the block's articulation vertices stand for.
            block.BeyondCount = num;
            num += block.VertexCount;
            return num;
        }
        /// <summary>
        /// Computes this block with the current beyond counts, then recurses depth first into each
        /// neighbouring block reached through an articulation vertex other than the one we came
        /// from. Before each descent the counts are re-rooted, so the child sees everything on the
        /// parent's side as beyond the shared vertex. After the descent they are re-rooted back, so
        /// sibling blocks see the same counts the parent did.
        /// </summary>
        private void ComputeCentralities(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block block, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic previousArtic, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper helper)
        {
            block.Compute(helper);
            this.ThrowIfCancellationRequested();
            foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic current in block.Artics) {
                if (!object.ReferenceEquals(current, previousArtic)) {
                    foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block current2 in current.Blocks) {
                        if (!object.ReferenceEquals(current2, block)) {
                            // Re-roots toward the child. The shared articulation vertex now counts
                            // the parent's side, and the child block's beyond count grows by the
                            // same amount.
                            this.AdjustBeyonds(current2, current, block);
                            this.ComputeCentralities(current2, current, helper);
                            // Swapping the block roles undoes the previous adjustment and restores
                            // the counts that this block's other neighbours expect.
                            this.AdjustBeyonds(block, current, current2);
                            this.ThrowIfCancellationRequested();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves the tree root from block r to the neighbouring block p across their shared
        /// articulation vertex a. Because r is the current root, its vertices plus beyonds equal
        /// the whole piece; subtracting p's side leaves the vertices on r's side other than a.
        /// Example on path a–b–c with r={a,b} and p={b,c}: b's beyond becomes 3 − 2 = 1, p's beyond
        /// becomes 0 + 1 = 1, and r's beyond becomes 1 − 1 = 0. Calling it again with p and r
        /// swapped restores the old values.
        /// </summary>
        private void AdjustBeyonds(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block p, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic a, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block r)
        {
            int beyondCount = r.VertexCount + r.BeyondCount - (p.VertexCount + p.BeyondCount);
            int beyondCount2 = p.BeyondCount + beyondCount;
            int beyondCount3 = r.BeyondCount - a.BeyondCount;
            // The values are assigned only after all three are computed, because beyondCount3
            // needs a's old count.
            a.BeyondCount = beyondCount;
            p.BeyondCount = beyondCount2;
            r.BeyondCount = beyondCount3;
        }
        /// <summary>
        /// Every pair of an undirected graph is counted from both of its ends, so the sums of this
        /// graph's vertices and edges are halved.
        /// </summary>
        private void AdjustUndirectedCentralities()
        {
            if (this.VisitedGraph.IsDirected) {
                return;
            }
            TGraph visitedGraph = this.VisitedGraph;
            foreach (TVertex current in visitedGraph.Vertices) {
                this.mCentrality[current] /= 2.0;
            }
            if (this.mEdgeCentrality != null) {
                foreach (TEdge current2 in visitedGraph.Edges) {
                    this.mEdgeCentrality[current2] /= 2.0;
                }
            }
        }
        private int GetEdgeCount()
        {
            int num = 0;
            TGraph visitedGraph = this.VisitedGraph;
            foreach (TVertex current in visitedGraph.Vertices) {
                num += this.VisitedGraph.AdjDegree(current);
            }
            if (!this.VisitedGraph.IsDirected) {
                num /= 2;
            }
            return num;
        }
        /// <summary>
        /// Sets the starting zeros that the += accumulation needs. Edges are reached through each
        /// vertex's AdjEdges, so an edge may be set once per end, which gives the same result.
        /// </summary>
        private void SetZeroCentralities()
        {
            if (this.mEdgeCentrality == null) {
                TGraph visitedGraph = this.VisitedGraph;
                foreach (TVertex current in visitedGraph.Vertices) {
                    this.mCentrality[current] = 0.0;
                }
            }
            else {
                TGraph visitedGraph2 = this.VisitedGraph;
                foreach (TVertex current2 in visitedGraph2.Vertices) {
                    this.mCentrality[current2] = 0.0;
                    TGraph visitedGraph3 = this.VisitedGraph;
                    foreach (TEdge current3 in visitedGraph3.AdjEdges(current2)) {
                        this.mEdgeCentrality[current3] = 0.0;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the parent algorithm's cancellation token and turns per-source search counts into
        /// whole-percent progress reports on the parent.
        /// </summary>
        private class Helper
        {
            private i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge> mParentAlgorithm;
            private i2.Notebook.NuGraphJ.Computations.NgCancellationToken mCancelToken;
            /// <summary>
            /// Total number of search sources over all blocks; set by InitialiseProgress.
            /// </summary>
            private int mMaxTicks;
            private int mTickCount;
            /// <summary>
            /// Last percentage reported, so that an unchanged value is not reported again.
            /// </summary>
            private int mReportedProgress;
            public void ThrowIfCancellationRequested()
            {
                this.mCancelToken.ThrowIfCancellationRequested();
            }
            public Helper(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge> parentAlgorithm)
            {
                this.mParentAlgorithm = parentAlgorithm;
                this.mCancelToken = parentAlgorithm.GetCancellationToken();
                this.mMaxTicks = 0;
                this.mTickCount = 0;
                this.mReportedProgress = 0;
            }
            /// <summary>
            /// Each non-articulation vertex is a source once, in its one block, and each
            /// articulation vertex is a source once per block it touches. Example: path a–b–c gives
            /// 3 − 1 + 2 = 4 searches, matching two sources in each of its two blocks.
            /// </summary>
            public void InitialiseProgress(TGraph visitedGraph, System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic> artics)
            {
                this.mMaxTicks = visitedGraph.VertexCount - artics.Count;
                foreach (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic current in artics) {
                    this.mMaxTicks += current.BlockCount;
                }
                this.mTickCount = 0;
                this.mReportedProgress = 0;
                this.mParentAlgorithm.OnProgressChanged(this.mReportedProgress);
            }
            public void IncrementProgress()
            {
                this.mTickCount++;
                // Example: 7 ticks out of 200 is 0.035, and the truncating cast gives 3, which is
                // reported only if it exceeds the last value.
                double num = (double)this.mTickCount / (double)this.mMaxTicks;
                int num2 = (int)(100.0 * num);
                if (num2 > this.mReportedProgress) {
                    this.mReportedProgress = num2;
                    this.mParentAlgorithm.OnProgressChanged(this.mReportedProgress);
                }
            }
        }
        /// <summary>
        /// One biconnected component. Each of its vertices, articulation vertices included, has a
        /// VertexRecord holding per-search state. Compute runs a shortest-path search from each
        /// vertex and adds the results into the shared output dictionaries.
        /// </summary>
        private class Block
        {
            private readonly TGraph mVisitedGraph;
            private readonly System.Func<TEdge, double> mEdgeLength;
            private readonly System.Func<TEdge, double> mEdgeWeight;
            private readonly System.Collections.Generic.IDictionary<TVertex, double> mCentrality;
            private readonly System.Collections.Generic.IDictionary<TEdge, double> mEdgeCentrality;
            /// <summary>
            /// Keyed by vertex. Membership here decides which edges an articulation vertex may use
            /// inside this block, and the dictionary's Count is the block's VertexCount.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<TVertex, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> mVertexRecords;
            /// <summary>
            /// The articulation vertices of this block, which are its links to the other blocks in
            /// the tree.
            /// </summary>
            private readonly System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic> mArtics;
            /// <summary>
            /// Vertices reachable beyond this block's articulation vertices, excluding the side the
            /// tree is rooted on. CalculateBeyonds sets it, and AdjustBeyonds rewrites it while
            /// re-rooting.
            /// </summary>
            private int mBeyondCount;
            /// <summary>
            /// Set by Compute. InternalCompute reads it so that only one walk is started per
            /// connected piece.
            /// </summary>
            private bool mProcessed;
            public TGraph VisitedGraph
            {
                get
                {
                    return this.mVisitedGraph;
                }
            }
            public int VertexCount
            {
                get
                {
                    return this.mVertexRecords.Count;
                }
            }
            public System.Collections.Generic.IEnumerable<TVertex> Vertices
            {
                get
                {
                    return this.mVertexRecords.Keys;
                }
            }
            public int ArticCount
            {
                get
                {
                    return this.mArtics.Count;
                }
            }
            public System.Collections.Generic.IEnumerable<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic> Artics
            {
                get
                {
                    return this.mArtics;
                }
            }
            public int BeyondCount
            {
                get
                {
                    return this.mBeyondCount;
                }
                internal set
                {
                    this.mBeyondCount = value;
                }
            }
            public bool Processed
            {
                get
                {
                    return this.mProcessed;
                }
            }
            public Block(TGraph visitedGraph, System.Func<TEdge, double> edgeLength, System.Func<TEdge, double> edgeWeight, System.Collections.Generic.IDictionary<TVertex, double> centrality, System.Collections.Generic.IDictionary<TEdge, double> edgeCentrality)
            {
                this.mVisitedGraph = visitedGraph;
                this.mEdgeLength = edgeLength;
                this.mEdgeWeight = edgeWeight;
                this.mCentrality = centrality;
                this.mEdgeCentrality = edgeCentrality;
                this.mVertexRecords = new System.Collections.Generic.Dictionary<TVertex, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord>();
                this.mArtics = new System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic>();
                this.mBeyondCount = 0;
                this.mProcessed = false;
            }
            /// <summary>
            /// Ignores repeats, so each vertex is counted once in VertexCount.
            /// </summary>
            internal void AddVertex(TVertex v)
            {
                if (!this.mVertexRecords.ContainsKey(v)) {
                    this.mVertexRecords.Add(v, new i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord(v));
                }
            }
            /// <summary>
            /// Adds the articulation vertex once per block and links the two in both directions.
            /// Later calls for the vertex's other edges into this block change nothing.
            /// </summary>
            internal void AddArtic(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic artic)
            {
                TVertex vertex = artic.Vertex;
                if (!this.mVertexRecords.ContainsKey(vertex)) {
                    this.mVertexRecords.Add(vertex, new i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord(artic));
                    this.mArtics.Add(artic);
                    artic.AddBlock(this);
                }
            }
            /// <summary>
            /// An articulation vertex touches several blocks, so only edges whose other end is a
            /// member of this block are yielded. The filtering is lazy and runs again on each
            /// enumeration.
            /// </summary>
            private System.Collections.Generic.IEnumerable<TEdge> GetArticAdjEdges(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic artic)
            {
                TVertex vertex = artic.Vertex;
                TGraph visitedGraph = this.mVisitedGraph;
                foreach (TEdge e in visitedGraph.AdjEdges(vertex)) {
                    TGraph visitedGraph2 = this.mVisitedGraph;
                    TVertex v = visitedGraph2.Opposite(e, vertex);
                    if (this.mVertexRecords.ContainsKey(v)) {
                        yield return e;
                    }
                }
            }
            /// <summary>
            /// Non-articulation vertices use the graph's adjacency without filtering, since all
            /// their edges lie in this block.
            /// </summary>
            public System.Collections.Generic.IEnumerable<TEdge> AdjEdges(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vRec)
            {
                System.Collections.Generic.IEnumerable<TEdge> result;
                if (vRec.IsArtic) {
                    result = this.GetArticAdjEdges(vRec.Artic);
                }
                else {
                    TGraph visitedGraph = this.mVisitedGraph;
                    result = visitedGraph.AdjEdges(vRec.Vertex);
                }
                return result;
            }
            /// <summary>
            /// Chooses the hop-count search when no edge lengths were given and the priority-queue
            /// search otherwise. The block is marked processed only when the search finishes
            /// without cancellation.
            /// </summary>
            public void Compute(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper helper)
            {
                if (this.mEdgeLength == null) {
                    this.DoBrandesAlgorithm1(helper);
                }
                else {
                    this.DoBrandesAlgorithm10(helper);
                }
                helper.ThrowIfCancellationRequested();
                this.mProcessed = true;
            }
            /// <summary>
            /// Breadth-first shortest-path accumulation over this block, with each member as the
            /// source in turn. Articulation records start with Delta equal to their beyond count,
            /// so each vertex beyond them acts as an extra target reached through them. An
            /// articulation source multiplies every credit by 1 plus its beyond count, which stands
            /// for the sources behind it. Example in block {a,b} of path a–b–c, with b's beyond at
            /// 1: from source a, b is credited 1 (the pair a, c) and edge a–b gets 2.
            /// </summary>
            private void DoBrandesAlgorithm1(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper helper)
            {
                System.Collections.Generic.IDictionary<TVertex, double> dictionary = this.mCentrality;
                System.Collections.Generic.IDictionary<TEdge, double> dictionary2 = this.mEdgeCentrality;
                i2.Notebook.NuGraphJ.Collections.NgStack<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> ngStack = new i2.Notebook.NuGraphJ.Collections.NgStack<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord>();
                i2.Notebook.NuGraphJ.Collections.NgQueue<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> ngQueue = new i2.Notebook.NuGraphJ.Collections.NgQueue<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord>();
                System.Collections.Generic.IEnumerator<TVertex> enumerator = this.Vertices.GetEnumerator();
                while (enumerator.MoveNext()) {
                    TVertex current = enumerator.Current;
                    helper.ThrowIfCancellationRequested();
                    // Every record is reset for each source. Initialize also seeds the beyond
                    // targets of articulation vertices other than the source.
                    foreach (System.Collections.Generic.KeyValuePair<TVertex, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> current2 in this.mVertexRecords) {
                        current2.Value.Initialize(current);
                    }
                    ngStack.Clear();
                    ngQueue.Clear();
                    i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord = this.mVertexRecords[current];
                    vertexRecord.Sigma = 1.0;
                    vertexRecord.IntDist = 0;
                    ngQueue.Enqueue(vertexRecord);
                    while (ngQueue.Count > 0) {
                        i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord2 = ngQueue.Dequeue();
                        ngStack.Push(vertexRecord2);
                        TVertex vertex = vertexRecord2.Vertex;
                        foreach (TEdge current3 in this.AdjEdges(vertexRecord2)) {
                            TGraph visitedGraph = this.VisitedGraph;
                            TVertex v = visitedGraph.Opposite(current3, vertex);
                            i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord3 = this.mVertexRecords[v];
                            // int.MaxValue marks a vertex not yet reached in this search; the
                            // first discovery fixes its hop distance.
                            if (vertexRecord3.IntDist == 2147483647) {
                                vertexRecord3.IntDist = vertexRecord2.IntDist + 1;
                                ngQueue.Enqueue(vertexRecord3);
                            }
                            // Checked for every edge, including the one that has just discovered
                            // the vertex, so each shortest-path predecessor edge adds its weighted
                            // path count.
                            if (vertexRecord3.IntDist == vertexRecord2.IntDist + 1) {
                                vertexRecord3.Sigma += this.EdgeWeight(current3) * vertexRecord2.Sigma;
                                // Predecessors are stored as edges, so parallel edges stay
                                // distinct and each edge's score can be credited.
                                vertexRecord3.Pred.Add(current3);
                            }
                        }
                    }
                    // 1 for an ordinary source. For an articulation source it is the vertex itself
                    // plus the vertices beyond it, which reach this block only through it.
                    double num = 1.0 + (double)vertexRecord.BeyondCount;
                    // Popping in reverse order of discovery ensures that a vertex's Delta is
                    // complete before it is passed on to its predecessors.
                    while (ngStack.Count > 0) {
                        i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord4 = ngStack.Pop();
                        TVertex vertex2 = vertexRecord4.Vertex;
                        foreach (TEdge current4 in vertexRecord4.Pred) {
                            TVertex vertex3 = i2.Notebook.NuGraphJ.Graphs.GraphUtilities.Opposite<TVertex, TEdge>(current4, vertex2);
                            i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord5 = this.mVertexRecords[vertex3];
                            // The share of this vertex's dependency passed to the predecessor: the
                            // fraction of its weighted shortest paths that use this edge,
                            // multiplied by the vertex itself plus what lies after it.
                            double num2 = this.EdgeWeight(current4) * (vertexRecord5.Sigma / vertexRecord4.Sigma) * (1.0 + vertexRecord4.Delta);
                            vertexRecord5.Delta += num2;
                            if (dictionary2 != null) {
                                dictionary2[current4] += num2 * num;
                            }
                        }
                        // The source is never credited for paths that start at itself.
                        if (!vertex2.Equals(current)) {
                            dictionary[vertex2] += num * vertexRecord4.Delta;
                        }
                    }
                    helper.IncrementProgress();
                }
            }
            /// <summary>
            /// Same accumulation as DoBrandesAlgorithm1, except that distances are summed from edge
            /// lengths and a binary queue ordered by Dist picks the next vertex.
            /// </summary>
            private void DoBrandesAlgorithm10(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Helper helper)
            {
                System.Collections.Generic.IDictionary<TVertex, double> dictionary = this.mCentrality;
                System.Collections.Generic.IDictionary<TEdge, double> dictionary2 = this.mEdgeCentrality;
                i2.Notebook.NuGraphJ.Collections.NgStack<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> ngStack = new i2.Notebook.NuGraphJ.Collections.NgStack<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord>();
                System.Func<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord, double> priorityExtractor = (i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vr) => vr.Dist;
                i2.Notebook.NuGraphJ.Collections.NgBinaryQueue<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord, double> ngBinaryQueue = new i2.Notebook.NuGraphJ.Collections.NgBinaryQueue<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord, double>(priorityExtractor);
                System.Collections.Generic.IEnumerator<TVertex> enumerator = this.Vertices.GetEnumerator();
                while (enumerator.MoveNext()) {
                    TVertex current = enumerator.Current;
                    helper.ThrowIfCancellationRequested();
                    foreach (System.Collections.Generic.KeyValuePair<TVertex, i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord> current2 in this.mVertexRecords) {
                        current2.Value.Initialize(current);
                    }
                    ngStack.Clear();
                    i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord = this.mVertexRecords[current];
                    vertexRecord.Sigma = 1.0;
                    vertexRecord.Dist = 0.0;
                    ngBinaryQueue.Enqueue(vertexRecord);
                    while (ngBinaryQueue.Count > 0) {
                        i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord2 = ngBinaryQueue.Dequeue();
                        ngStack.Push(vertexRecord2);
                        TVertex vertex = vertexRecord2.Vertex;
                        foreach (TEdge current3 in this.AdjEdges(vertexRecord2)) {
                            TGraph visitedGraph = this.VisitedGraph;
                            TVertex v = visitedGraph.Opposite(current3, vertex);
                            i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord3 = this.mVertexRecords[v];
                            double num = vertexRecord2.Dist + this.EdgeLength(current3);
                            // A strictly shorter path replaces the old ones. The path count and
                            // predecessors are reset before the equal-distance step below adds
                            // this edge.
                            if (vertexRecord3.Dist > num) {
                                // double.MaxValue means the vertex is not in the queue yet, so it
                                // must be enqueued rather than updated.
                                bool flag = vertexRecord3.Dist == 1.7976931348623157E+308;
                                vertexRecord3.Dist = num;
                                if (!flag) {
                                    ngBinaryQueue.Update(vertexRecord3);
                                }
                                else {
                                    ngBinaryQueue.Enqueue(vertexRecord3);
                                }
                                vertexRecord3.Sigma = 0.0;
                                vertexRecord3.Pred.Clear();
                            }
                            // Equal totals add further paths. After a reset above, this branch
                            // also runs, so the new best edge is counted.
                            if (vertexRecord3.Dist == num) {
                                vertexRecord3.Sigma += this.EdgeWeight(current3) * vertexRecord2.Sigma;
                                vertexRecord3.Pred.Add(current3);
                            }
                        }
                    }
                    double num2 = 1.0 + (double)vertexRecord.BeyondCount;
                    while (ngStack.Count > 0) {
                        i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord4 = ngStack.Pop();
                        TVertex vertex2 = vertexRecord4.Vertex;
                        foreach (TEdge current4 in vertexRecord4.Pred) {
                            TVertex vertex3 = i2.Notebook.NuGraphJ.Graphs.GraphUtilities.Opposite<TVertex, TEdge>(current4, vertex2);
                            i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.VertexRecord vertexRecord5 = this.mVertexRecords[vertex3];
                            double num3 = this.EdgeWeight(current4) * (vertexRecord5.Sigma / vertexRecord4.Sigma) * (1.0 + vertexRecord4.Delta);
                            vertexRecord5.Delta += num3;
                            if (dictionary2 != null) {
                                dictionary2[current4] += num3 * num2;
                            }
                        }
                        if (!vertex2.Equals(current)) {
                            dictionary[vertex2] += num2 * vertexRecord4.Delta;
                        }
                    }
                    helper.IncrementProgress();
                }
            }
            private double EdgeLength(TEdge e)
            {
                if (this.mEdgeLength != null) {
                    return this.mEdgeLength(e);
                }
                return 1.0;
            }
            /// <summary>
            /// Unit weight when no weight function was given, which makes Sigma a plain count of
            /// paths.
            /// </summary>
            private double EdgeWeight(TEdge e)
            {
                if (this.mEdgeWeight != null) {
                    return this.mEdgeWeight(e);
                }
                return 1.0;
            }
        }
        /// <summary>
        /// An articulation vertex and the blocks it joins. Its BeyondCount is the number of
        /// vertices reached through it, away from the block currently nearer the tree root, not
        /// counting itself.
        /// </summary>
        private class Artic
        {
            private TVertex mVertex;
            private System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block> mBlocks;
            private int mBeyondCount;
            public TVertex Vertex
            {
                get
                {
                    return this.mVertex;
                }
            }
            public int BlockCount
            {
                get
                {
                    return this.mBlocks.Count;
                }
            }
            public System.Collections.Generic.IEnumerable<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block> Blocks
            {
                get
                {
                    return this.mBlocks;
                }
            }
            public int BeyondCount
            {
                get
                {
                    return this.mBeyondCount;
                }
                internal set
                {
                    this.mBeyondCount = value;
                }
            }
            public Artic(TVertex v)
            {
                this.mVertex = v;
                this.mBlocks = new System.Collections.Generic.List<i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block>();
                this.mBeyondCount = 0;
            }
            internal void AddBlock(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Block block)
            {
                this.mBlocks.Add(block);
            }
        }
        /// <summary>
        /// Per-vertex search state within one block. An articulation vertex has a separate record
        /// in each of its blocks, and all of them point to the same Artic.
        /// </summary>
        private class VertexRecord
        {
            private readonly TVertex mVertex;
            private readonly i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic mArtic;
            /// <summary>
            /// Hop distance for the breadth-first search; int.MaxValue means unreached.
            /// </summary>
            private int mIntDist;
            /// <summary>
            /// Summed length for the priority-queue search, which also serves as the queue
            /// priority; double.MaxValue means unreached.
            /// </summary>
            private double mDist;
            /// <summary>
            /// Weighted number of shortest paths from the current source.
            /// </summary>
            private double mSigma;
            /// <summary>
            /// Dependency of the current source on this vertex, built up in the backward pass.
            /// </summary>
            private double mDelta;
            private System.Collections.Generic.List<TEdge> mPred;
            public TVertex Vertex
            {
                get
                {
                    return this.mVertex;
                }
            }
            public bool IsArtic
            {
                get
                {
                    return this.mArtic != null;
                }
            }
            public i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic Artic
            {
                get
                {
                    return this.mArtic;
                }
            }
            /// <summary>
            /// 0 for ordinary vertices, so they add no extra targets or sources.
            /// </summary>
            public int BeyondCount
            {
                get
                {
                    int result;
                    if (this.mArtic != null) {
                        result = this.mArtic.BeyondCount;
                    }
                    else {
                        result = 0;
                    }
                    return result;
                }
            }
            public int IntDist
            {
                get
                {
                    return this.mIntDist;
                }
                set
                {
                    this.mIntDist = value;
                }
            }
            public double Dist
            {
                get
                {
                    return this.mDist;
                }
                set
                {
                    this.mDist = value;
                }
            }
            public double Sigma
            {
                get
                {
                    return this.mSigma;
                }
                set
                {
                    this.mSigma = value;
                }
            }
            public double Delta
            {
                get
                {
                    return this.mDelta;
                }
                set
                {
                    this.mDelta = value;
                }
            }
            public System.Collections.Generic.List<TEdge> Pred
            {
                get
                {
                    return this.mPred;
                }
            }
            public VertexRecord(TVertex v)
            {
                this.mVertex = v;
                this.mArtic = null;
                this.mPred = new System.Collections.Generic.List<TEdge>();
                this.mIntDist = 2147483647;
                this.mDist = 1.7976931348623157E+308;
                this.mSigma = 0.0;
                this.mDelta = 0.0;
            }
            /// <summary>
            /// Links the record to its Artic, so that searches read the current beyond count
            /// through it.
            /// </summary>
            public VertexRecord(i2.Notebook.NuGraphJ.Sna.Centrality.BlockBetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>.Artic artic)
            {
                this.mVertex = artic.Vertex;
                this.mArtic = artic;
                this.mPred = new System.Collections.Generic.List<TEdge>();
                this.mIntDist = 2147483647;
                this.mDist = 1.7976931348623157E+308;
                this.mSigma = 0.0;
                this.mDelta = 0.0;
            }
            /// <summary>
            /// Resets the search state for source s. An articulation record that is not the source
            /// starts with Delta equal to its beyond count. In the backward pass it then passes on
            /// 1 plus that count, treating each vertex behind it as a target whose paths run
            /// through it.
            /// </summary>
            public void Initialize(TVertex s)
            {
                this.mIntDist = 2147483647;
                this.mDist = 1.7976931348623157E+308;
                this.mSigma = 0.0;
                this.mDelta = 0.0;
                if (this.mArtic != null) {
                    TVertex vertex = this.mVertex;
                    if (!vertex.Equals(s)) {
                        this.mDelta = (double)this.mArtic.BeyondCount;
                    }
                }
                this.mPred.Clear();
            }
        }
    }
}
