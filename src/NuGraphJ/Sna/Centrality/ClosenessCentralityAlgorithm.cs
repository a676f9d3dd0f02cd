/*
 * Computes a closeness centrality score for each vertex of the visited graph and writes it into
 * the dictionary the caller passes in. It runs a shortest-path search from every vertex in turn: a
 * breadth-first search counting hops when no length function is given, or a Dijkstra search over a
 * binary queue when one is. Each source's distance sum and reached-vertex count go to
 * SetUnnormalisedCloseness, which turns them into a score according to the Unreachability mode.
 * For the modes that use a penalty, GetInfDistValue builds it from the global vertex count and the
 * global maximum edge length. The constructor sets these from the graph itself, SetGlobalGraph may
 * raise them, and both they and the mode are read only when computing runs.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Computations;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// Algorithm which computes vertex centralities of a vertex-list graph.
    /// </summary>
    /// <typeparam name="TGraph">
    /// Type of the vertex-list graph.
    /// </typeparam>
    /// <typeparam name="TVertex">
    /// Type of the vertices.
    /// </typeparam>
    /// <typeparam name="TEdge">
    /// Type of the edges.
    /// </typeparam>
    public class ClosenessCentralityAlgorithm<TGraph, TVertex, TEdge>
        : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Members

        /// <summary>
        /// When null, the algorithm runs a breadth-first search in which every edge counts as one
        /// step. The constructor also reads this field through GetMaxEdgeLength.
        /// </summary>
        private Func<TEdge, double> mEdgeLengths;

        /// <summary>
        /// Owned by the caller. Every vertex of the visited graph gets an entry: first 0.0, then
        /// its score.
        /// </summary>
        private IDictionary<TVertex, double> mCentrality;

        private ClosenessUnreachability mUnreachability;

        /// <summary>
        /// This n is used both to count unreachable vertices (n minus the reached count) and in the
        /// penalty and scaling formulas. It defaults to the visited graph's own vertex count.
        /// </summary>
        private int mGlobalVertexCount;

        private double mGlobalMaxEdgeLength;

        /// <summary>
        /// Lower bound that SetGlobalGraph enforces. It is 1.0 without a length function; otherwise
        /// it is the largest adjacent edge length, or 0.0 when the graph has no edges.
        /// </summary>
        private double mLocalMaxEdgeLength;

        #endregion

        #region Class VertexRecord

        /// <summary>
        /// Scratch state for one vertex, reused across all sources. There is one record per vertex,
        /// and Initialize resets each record before every new source.
        /// </summary>
        private class VertexRecord
        {
            #region Constructors

            public VertexRecord(TVertex v)
            {
                mVertex = v;
                Initialize();
            }

            #endregion

            #region Public Properties

            public TVertex Vertex
            {
                get { return mVertex; }
            }

            #endregion

            #region Public Methods

            public void Initialize()
            {
                // MaxValue marks a vertex as not yet reached. The breadth-first search tests
                // IntDist against it, and the Dijkstra search tests Dist.
                IntDist = int.MaxValue;
                Dist = double.MaxValue;
            }

            #endregion

            #region Private Members

            private TVertex mVertex;

            public int IntDist;

            public double Dist;

            #endregion
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the function that assigns Length to each edge.
        /// </summary>
        public Func<TEdge, double> EdgeLengths
        {
            get { return mEdgeLengths; }
        }

        /// <summary>
        /// Returns the dictionary which stores vertex centralities.
        /// </summary>
        public IDictionary<TVertex, double> VertexCentralities
        {
            get { return mCentrality; }
        }

        /// <summary>
        /// Gets or sets the definition of how closeness centrality is computed for
        /// vertices which can not be reached from other vertices.
        /// </summary>
        public ClosenessUnreachability Unreachability
        {
            get { return mUnreachability; }
            set { mUnreachability = value; }
        }

        /// <summary>
        /// Returns the number of vertices of the global graph.
        /// </summary>
        public int GlobalVertexCount
        {
            get { return mGlobalVertexCount; }
        }

        /// <summary>
        /// Returns the maximum edge Length of the global graph.
        /// </summary>
        public double GlobalMaxEdgeLength
        {
            get { return mGlobalMaxEdgeLength; }
        }

        /// <summary>
        /// Initializes fields which relate to global graph.
        /// </summary>
        /// <param name="globalVertexCount">
        /// The global vertex count.
        /// </param>
        /// <param name="globalMaxEdgeLength">
        /// The maximum edge Length of the global graph.
        /// </param>
        public void SetGlobalGraph(int globalVertexCount, double globalMaxEdgeLength)
        {
            // Global values may only enlarge the local ones. This keeps the penalty n * maxE
            // longer than any real shortest path in the visited graph.
            if (globalVertexCount < this.VisitedGraph.VertexCount)
                throw new ArgumentOutOfRangeException("globalVertexCount");

            if (globalMaxEdgeLength < mLocalMaxEdgeLength)
                throw new ArgumentOutOfRangeException("globalMaxEdgeLength");

            // These values are read only when the computation runs, so this method must be called
            // before computing to have any effect.
            mGlobalVertexCount = globalVertexCount;
            mGlobalMaxEdgeLength = globalMaxEdgeLength;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a closeness centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        public ClosenessCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality)
            : this(visitedGraph, centrality, (Func<TEdge, double>)null, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Constructs a closeness centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeLengths">
        /// Function which assigns Length to each edge.
        /// </param>
        public ClosenessCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality, Func<TEdge, double> edgeLengths)
            : this(visitedGraph, centrality, edgeLengths, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Constructs a closeness centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeLengths">
        /// Function which assigns Length to each edge.
        /// </param>
        /// <param name="cancelToken">
        /// The cancellation token.
        /// </param>
        public ClosenessCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality, Func<TEdge, double> edgeLengths, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeLengths = edgeLengths;
            mCentrality = centrality;

            mUnreachability = ClosenessUnreachability.Standard;
            // This must come after mEdgeLengths is assigned, because GetMaxEdgeLength reads that
            // field; called earlier, it would always return 1.0.
            mLocalMaxEdgeLength = this.GetMaxEdgeLength();
            mGlobalVertexCount = this.VisitedGraph.VertexCount;
            mGlobalMaxEdgeLength = mLocalMaxEdgeLength;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does the actual job.
        /// </summary>
        protected override void InternalCompute()
        {
            if (mEdgeLengths == null)
            {
                this.DoSimpleBFS();
                return;
            }
            this.DoDijkstraBFS();
        }

        private void DoSimpleBFS()
        {
            IDictionary<TVertex, double> centrality = mCentrality;
            Dictionary<TVertex, VertexRecord> verRecords = new Dictionary<TVertex, VertexRecord>(this.VisitedGraph.VertexCount);
            var queue = new NgQueue<VertexRecord>();

            foreach (TVertex u in this.VisitedGraph.Vertices)
            {
                verRecords[u] = new VertexRecord(u);
                centrality[u] = 0.0;
            }

            // The penalty is computed once per run, since the mode and the global values stay
            // fixed during the loop.
            double infDist = GetInfDistValue();
            int doneVer = 0;
            foreach (TVertex s in this.VisitedGraph.Vertices)
            {
                ThrowIfCancellationRequested();
                // Every record is reset for each source, which adds O(V) work per source on top of
                // the search itself.
                foreach (var kvp in verRecords)
                    kvp.Value.Initialize();

                double sigmaDist = 0.0;
                // Starts at 1 because the loop below never discovers the source, yet the source
                // counts as reached. It adds nothing to sigmaDist, since its distance is 0.
                int reachableCount = 1;


                queue.Clear();
                VertexRecord s_record = verRecords[s];
                s_record.IntDist = 0;
                queue.Enqueue(s_record);
                while (queue.Count > 0)
                {
                    VertexRecord u_record = queue.Dequeue();
                    TVertex u = u_record.Vertex;
                    foreach (TEdge e in this.VisitedGraph.AdjEdges(u))
                    {
                        TVertex v = this.VisitedGraph.Opposite(e, u);
                        VertexRecord v_record = verRecords[v];
                        // In a breadth-first search the first discovery is final. Example: on the
                        // path a-b-c from source a, b gets 1 and c gets 2, giving sigmaDist 3 and
                        // reachableCount 3.
                        if (v_record.IntDist == int.MaxValue)
                        {
                            v_record.IntDist = u_record.IntDist + 1;
                            queue.Enqueue(v_record);
                            sigmaDist += v_record.IntDist;
                            ++reachableCount;
                        }
                    }
                }
                centrality[s] = SetUnnormalisedCloseness(sigmaDist, reachableCount, infDist);
                // Integer percent. With 3 vertices this reports 33, 66 and 100.
                OnProgressChanged((100 * (++doneVer)) / this.VisitedGraph.VertexCount);
            }
        }

        private void DoDijkstraBFS()
        {
            IDictionary<TVertex, double> centrality = mCentrality;
            Dictionary<TVertex, VertexRecord> verRecords = new Dictionary<TVertex, VertexRecord>(this.VisitedGraph.VertexCount);
            // The binary queue orders records by their current Dist, so Dequeue returns the
            // closest vertex still waiting.
            Func<VertexRecord, double> keySelector = (vr) => vr.Dist;
            var queue = new NgBinaryQueue<VertexRecord, double>(keySelector);

            foreach (TVertex u in this.VisitedGraph.Vertices)
            {
                verRecords[u] = new VertexRecord(u);
                centrality[u] = 0.0;
            }

            double infDist = GetInfDistValue();
            int doneVer = 0;
            foreach (TVertex s in this.VisitedGraph.Vertices)
            {
                ThrowIfCancellationRequested();
                foreach (var kvp in verRecords)
                    kvp.Value.Initialize();

                VertexRecord s_record = verRecords[s];
                s_record.Dist = 0.0;
                // The queue is not cleared per source; the while loop below drains it every time.
                queue.Enqueue(s_record);
                while (queue.Count > 0)
                {
                    VertexRecord u_record = queue.Dequeue();
                    TVertex u = u_record.Vertex;
                    foreach (TEdge e in this.VisitedGraph.AdjEdges(u))
                    {
                        TVertex v = this.VisitedGraph.Opposite(e, u);
                        VertexRecord v_record = verRecords[v];
                        double distanceSum = u_record.Dist + mEdgeLengths(e);
                        if (v_record.Dist > distanceSum)
                        {
                            // A MaxValue distance means v has never been queued. Otherwise v
                            // already had a finite distance and was enqueued earlier, so Update is
                            // called to make the queue reflect its smaller key.
                            bool isNew = (v_record.Dist == double.MaxValue);
                            v_record.Dist = distanceSum;
                            if (isNew)
                                queue.Enqueue(v_record);
                            else
                                queue.Update(v_record);
                        }
                    }
                }

                double sigmaDist = 0.0;
                // Unlike the breadth-first search, this starts at 0 because the scan below counts
                // the source itself through its Dist of 0.0, so both searches give the count the
                // same meaning.
                int reachableCount = 0;
                foreach (VertexRecord vr in verRecords.Values)
                {
                    double d = vr.Dist;
                    if (d != double.MaxValue)
                    {
                        sigmaDist += vr.Dist;
                        ++reachableCount;
                    }
                }
                centrality[s] = SetUnnormalisedCloseness(sigmaDist, reachableCount, infDist);
                OnProgressChanged((100 * (++doneVer)) / this.VisitedGraph.VertexCount);
            }
        }

        private double GetMaxEdgeLength()
        {
            // Without a length function every edge counts as 1.0, which matches the hop counting
            // of the breadth-first search.
            double result = 1.0;
            if (mEdgeLengths != null)
            {
                result = 0.0;
                double l;
                // An edge listed from both of its ends is only compared twice, which does not
                // change the maximum.
                foreach (TVertex v in this.VisitedGraph.Vertices)
                    foreach (TEdge e in this.VisitedGraph.AdjEdges(v))
                    {
                        l = mEdgeLengths(e);
                        result = Math.Max(result, l);
                    }
            }
            return result;
        }

        private double GetInfDistValue()
        {
            double result = 0.0;
            switch (mUnreachability)
            {
                // This mode never adds infDist; SetUnnormalisedCloseness only checks whether any
                // vertex was unreachable.
                case ClosenessUnreachability.Infinite:
                    result = double.PositiveInfinity;
                    break;

                // Neither mode adds a penalty, so unreachable vertices contribute nothing to the
                // distance sum.
                case ClosenessUnreachability.Ignore:
                case ClosenessUnreachability.Wasserman_Faust:
                    result = 0.0;
                    break;

                // n * maxE is longer than any shortest path, which has at most n - 1 edges, each
                // no longer than maxE. For example, n = 10 and maxE = 2.5 give 25; without lengths
                // the penalty is simply n.
                case ClosenessUnreachability.Standard:
                case ClosenessUnreachability.Marcus_Moy_Coffman:
                    int n = mGlobalVertexCount;
                    double maxE = mGlobalMaxEdgeLength;
                    result = (double)n * maxE;
                    break;
            }
            return result;
        }

        private double SetUnnormalisedCloseness(double sigmaDist, int reachableCount, double infDist)
        {
            double cloness = 0.0;

            int n = mGlobalVertexCount;
            // When the global n exceeds the visited graph's vertex count, the vertices outside
            // that graph also count as unreachable.
            int unreachableCount = n - reachableCount;

            switch (mUnreachability)
            {
                case ClosenessUnreachability.Infinite:
                    // A single unreachable vertex makes the score 0.
                    if (unreachableCount == 0 && sigmaDist != 0.0)
                        cloness = 1.0 / sigmaDist;
                    break;

                case ClosenessUnreachability.Ignore:
                    // A source that reaches nothing has sigmaDist 0 and scores 0 instead of
                    // dividing by zero.
                    if (sigmaDist != 0.0)
                        cloness = 1.0 / sigmaDist;
                    break;

                case ClosenessUnreachability.Standard:
                    // Each unreachable vertex adds the penalty. Example without lengths: n = 4,
                    // reachableCount = 3 and sigmaDist = 3 give 3 + 1 * 4 = 7, so the score is
                    // 1/7.
                    sigmaDist += unreachableCount * infDist;
                    if (sigmaDist != 0.0)
                        cloness = 1.0 / sigmaDist;
                    break;

                case ClosenessUnreachability.Wasserman_Faust:
                    if (sigmaDist != 0.0)
                    {
                        // A nonzero sigmaDist means some other vertex was reached, so
                        // reachableCount and therefore n are at least 2, and n - 1 is never zero
                        // here. Example: reachableCount = 3, n = 4 and sigmaDist = 3 give (2/3)^2
                        // / 3 = 4/27, about 0.148.
                        double scaleFactor = (double)(reachableCount - 1) / (double)(n - 1);
                        cloness = (scaleFactor * scaleFactor) / sigmaDist;
                    }
                    break;

                case ClosenessUnreachability.Marcus_Moy_Coffman:
                    // This adds the Standard penalty first and then applies the same scaling. With
                    // the example above, the sum becomes 7 and the score is (4/9) / 7 = 4/63,
                    // about 0.063.
                    sigmaDist += unreachableCount * infDist;
                    if (sigmaDist != 0.0)
                    {
                        double scaleFactor2 = (double)(reachableCount - 1) / (double)(n - 1);
                        cloness = (scaleFactor2 * scaleFactor2) / sigmaDist;
                    }
                    break;
            }

            return cloness;
        }
        #endregion
    }
}
