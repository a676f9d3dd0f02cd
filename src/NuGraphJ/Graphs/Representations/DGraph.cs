/*
 * Stores a directed graph as one record per vertex, each record holding the list of edges that
 * leave that vertex. The records are also chained in a circular doubly linked list behind a header
 * record, and that chain sets the order of Vertices and Edges: insertion order until SortVertices
 * relinks it. A dictionary maps each vertex to its record for lookup. An edge normally runs from
 * Vertex1 to Vertex2; edges listed in mReversedEdges run the other way, and Source, Target,
 * RemoveEdge and ReverseEdge all consult that set. A vertex must be added before any edge that
 * touches it, and each add, remove or reverse raises its event only after the structure has
 * changed.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Predicates;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    /// <summary>
    /// Every adjacency member (AdjDegree, AdjEdges, ClearAdjEdges, RemoveAdjEdgeIf, SortAdjEdges)
    /// forwards to its out-edge counterpart, so adjacency in this graph means outgoing edges only.
    /// </summary>
    public class DGraph<TVertex, TEdge>:
        IReversibleEdgeListGraph<TVertex, TEdge>,
        IMutableDirectedAdjacencyListGraph<TVertex, TEdge>,
        IObservableGraph<TVertex, TEdge>,
        ISortableDirectedAdjacencyListGraph<TVertex, TEdge>,
        IDirectedVertexListGraph<TVertex, TEdge>,
        IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TEdge:IEdge<TVertex>
    {
        #region Data members

        /// <summary>
        /// Set once at construction; AddEdge enforces both flags, while ReverseEdge enforces only
        /// the parallel-edge rule.
        /// </summary>
        private readonly bool mAllowSelfLoops;
        private readonly bool mAllowParallelEdges;
        /// <summary>
        /// AddEdge increments it, RemoveEdge decrements it and Clear resets it, so EdgeCount never
        /// walks the lists; ReverseEdge moves edges without changing it.
        /// </summary>
        private int mEdgeCount;
        /// <summary>
        /// Sentinel of the circular vertex chain: in an empty graph the header is linked to itself,
        /// and new records are spliced in just before it, at the tail.
        /// </summary>
        private readonly VertexRecord mHeaderRecord;
        /// <summary>
        /// Gives constant-time lookup from vertex to record; TVertex's Equals and GetHashCode
        /// decide what counts as the same vertex.
        /// </summary>
        private readonly Dictionary<TVertex, VertexRecord> mVertexRecords;
        /// <summary>
        /// Holds exactly the edges currently stored from Vertex2 to Vertex1; only the presence of a
        /// key is consulted, and the bool value is never read.
        /// </summary>
        private readonly Dictionary<TEdge, bool> mReversedEdges;

        #endregion

        #region Constructors

        /// <summary>
        /// Allows both self loops and parallel edges, unlike DGraphFactory's parameterless
        /// constructor, which turns self loops off.
        /// </summary>
        public DGraph()
            : this(true, true, 0)
        {
        }

        public DGraph(bool allowSelfLoops, bool allowParallelEdges)
            : this(allowSelfLoops, allowParallelEdges, 0)
        {
        }

        /// <summary>
        /// vertexCapacity only presizes the vertex dictionary; it sets no limit, and zero lets the
        /// dictionary grow on demand.
        /// </summary>
        public DGraph(bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
        {
            this.mAllowSelfLoops = allowSelfLoops;
            this.mAllowParallelEdges = allowParallelEdges;
            this.mVertexRecords = new Dictionary<TVertex, VertexRecord>(vertexCapacity);
            this.mHeaderRecord = new VertexRecord();
            this.mEdgeCount = 0;
            this.mReversedEdges = new Dictionary<TEdge, bool>();
            this.SkipEdgeChecks = false;
        }

        /// <summary>
        /// When true, CheckEdge reports neither duplicates nor parallels, so AddEdge rejects only
        /// missing endpoints and disallowed self loops; the same edge object added twice is then
        /// stored twice and counted twice.
        /// </summary>
        public bool SkipEdgeChecks
        {
            get;
            set;
        }
        #endregion

        #region Graph Methods

        #region IGraph Members

        public bool IsDirected
        {
            get
            {
                return true;
            }
        }

        public bool AllowSelfLoops
        {
            get
            {
                return this.mAllowSelfLoops;
            }
        }

        public bool AllowParallelEdges
        {
            get
            {
                return this.mAllowParallelEdges;
            }
        }

        /// <summary>
        /// For Edge(a, b), Source is a until ReverseEdge marks the edge reversed, and b after that;
        /// Target below mirrors this.
        /// </summary>
        public TVertex Source(TEdge e)
        {
            if (!mReversedEdges.ContainsKey(e))
            {
                return e.Vertex1;
            }
            return e.Vertex2;
        }

        public TVertex Target(TEdge e)
        {
            if (!mReversedEdges.ContainsKey(e))
            {
                return e.Vertex2;
            }
            return e.Vertex1;
        }

        /// <summary>
        /// Ignores direction and reversal: for e = (a, b), Opposite(e, a) is b and Opposite(e, b)
        /// is a; a vertex on neither end yields Vertex1, and a self loop (a, a) yields a.
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            if (!e.Vertex1.Equals(v))
            {
                return e.Vertex1;
            }
            return e.Vertex2;
        }

        #endregion

        #region IVertexListGraph Members

        public int VertexCount
        {
            get
            {
                return this.mVertexRecords.Count;
            }
        }

        public bool IsVerticesEmpty
        {
            get
            {
                return this.mVertexRecords.Count == 0;
            }
        }

        /// <summary>
        /// Lazily walks from the header's Next back round to the header, yielding vertices in
        /// insertion order or in the order last set by SortVertices; the header itself is never
        /// yielded.
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                VertexRecord vr = this.mHeaderRecord;
                while (vr.Next != this.mHeaderRecord)
                {
                    vr = vr.Next;
                    yield return vr.Vertex;
                }
            }
        }

        #endregion

        #region IVertexSetGraph Members

        public bool ContainsVertex(TVertex v)
        {
            return this.mVertexRecords.ContainsKey(v);
        }

        #endregion

        #region IEdgeListGraph Members

        public int EdgeCount
        {
            get
            {
                return this.mEdgeCount;
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return this.mEdgeCount == 0;
            }
        }

        /// <summary>
        /// Each edge sits only in its current source's list, so every edge is yielded exactly once,
        /// grouped by source in vertex order. Each list's count is read before its inner loop,
        /// which is why the *If methods collect their matches before changing anything.
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get
            {
                VertexRecord vr = this.mHeaderRecord;
                while (vr.Next != this.mHeaderRecord)
                {
                    vr = vr.Next;
                    List<TEdge> edges = vr.OutEdges;
                    int n = edges.Count;
                    for (int i = 0; i < n; ++i)
                    {
                        yield return edges[i];
                    }
                }
            }
        }

        #endregion

        #region IEdgeSetGraph Members

        /// <summary>
        /// Looks only in the list of the edge's current source, found through Source, so a reversed
        /// edge is found where ReverseEdge moved it. A missing endpoint gives false instead of an
        /// exception.
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            TVertex v = this.Source(e);
            VertexRecord vrs;
            if (!this.mVertexRecords.TryGetValue(v, out vrs))
            {
                return false;
            }
            TVertex u = this.Opposite(e, v);
            VertexRecord vrt;
            if (!this.mVertexRecords.TryGetValue(u, out vrt))
            {
                return false;
            }
            bool rtn = vrs.OutEdges.Contains(e);
            return rtn;
        }

        #endregion

        #region IAdjacencyListGraph Members

        public int AdjDegree(TVertex v)
        {
            return this.OutDegree(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return this.IsOutEdgesEmpty(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return this.OutEdges(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return this.OutEdges(u, v);
        }
        #endregion

        #region IDirectedAdjacencyListGraph Members

        /// <summary>
        /// An unknown vertex throws VertexNotFoundException rather than giving 0.
        /// </summary>
        public int OutDegree(TVertex v)
        {
            VertexRecord vr;
            if (!this.mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            return vr.OutEdges.Count;
        }

        public bool IsOutEdgesEmpty(TVertex v)
        {
            return this.OutDegree(v) == 0;
        }

        /// <summary>
        /// Returns the record's own list, not a copy, so the result reflects later adds, removes
        /// and sorts.
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            VertexRecord vr;
            if (!this.mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            return vr.OutEdges;
        }

        /// <summary>
        /// OutEdges(u) runs at once, so a missing u throws here rather than during enumeration; the
        /// filtering uses a ConnectsEdgePredicate built from u, v and this graph.
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            return this.OutEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
        }
        #endregion

        #region IMutableGraph Members

        /// <summary>
        /// Returns false and raises nothing if v is already present; otherwise the new record is
        /// indexed, appended at the tail of the chain, and VertexAdded fires.
        /// </summary>
        public virtual bool AddVertex(TVertex v)
        {
            bool rtn = false;
            if (!this.mVertexRecords.ContainsKey(v))
            {
                VertexRecord vr = new VertexRecord(v);
                this.mVertexRecords.Add(v, vr);
                // Tail splice before the header. On an empty graph, adding A sets A.Next = A.Prev
                // = header and header.Next = header.Prev = A. Adding B then gives B.Prev = A,
                // A.Next = B and header.Prev = B, so the walk runs A, B.
                vr.Next = this.mHeaderRecord;
                vr.Prev = this.mHeaderRecord.Prev;
                this.mHeaderRecord.Prev.Next = vr;
                this.mHeaderRecord.Prev = vr;
                this.OnVertexAdded(v);
                rtn = true;
            }
            return rtn;
        }

        /// <summary>
        /// Counts only vertices that were new: adding a, a, b to an empty graph returns 2.
        /// </summary>
        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            int n = 0;
            foreach (TVertex v in vertices)
            {
                if (this.AddVertex(v))
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Removes v's outgoing edges and then the edges into v, raising EdgeRemoved for each, then
        /// unlinks the record from the chain and drops it from the dictionary; VertexRemoved fires
        /// last. Returns false for an absent vertex.
        /// </summary>
        public virtual bool RemoveVertex(TVertex v)
        {
            bool rtn = false;
            VertexRecord vr;
            if (this.mVertexRecords.TryGetValue(v, out vr))
            {
                // Must run before the dictionary removal below, because RemoveOutEdgeIf looks v up
                // and would throw VertexNotFoundException once the record is gone.
                this.ClearOutEdges(v);
                // Edges into v sit in other vertices' lists, found only by walking all edges; with
                // the out-edges gone, every edge still touching v is one of them.
                this.RemoveEdgeIf(new IncidentEdgePredicate<TVertex, TEdge>(v));
                vr.Prev.Next = vr.Next;
                vr.Next.Prev = vr.Prev;
                this.mVertexRecords.Remove(v);
                rtn = true;
                this.OnVertexRemoved(v);
            }
            return rtn;
        }

        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            int n = 0;
            foreach (TVertex v in vertices)
            {
                if (this.RemoveVertex(v))
                {
                    n++;
                }
            }
            return n;
        }

        #endregion

        #region IMutableEdgeListGraph Members

        public virtual bool AddEdge(TEdge e)
        {
            return this.AddEdge(e, false);
        }

        /// <summary>
        /// An exception from AddEdge stops the loop and propagates, and the edges added before it
        /// stay in the graph.
        /// </summary>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int n = 0;
            foreach (TEdge e in edges)
            {
                if (this.AddEdge(e))
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Finds the record of the current source, checks that the other endpoint exists, then
        /// removes one occurrence of e from the source's list. Returns false, with no event, when
        /// an endpoint is absent or e is not in that list.
        /// </summary>
        public virtual bool RemoveEdge(TEdge e)
        {
            bool rtn = false;
            TVertex s = this.Source(e);
            VertexRecord vrs;
            if (mVertexRecords.TryGetValue(s, out vrs))
            {
                TVertex t = this.Opposite(e, s);
                VertexRecord vrt;
                if (mVertexRecords.TryGetValue(t, out vrt))
                {
                    rtn = vrs.OutEdges.Remove(e);
                    if (rtn)
                    {
                        // Matches the increment AddEdge makes when source and target are equal.
                        if (GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
                        {
                            vrs.SelfLoopCount--;
                        }
                        this.mEdgeCount--;
                        this.OnEdgeRemoved(e);
                    }
                }
            }
            return rtn;
        }

        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int n = 0;
            foreach (TEdge e in edges)
            {
                if (this.RemoveEdge(e))
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Relinking the header to itself restores the empty chain, so Vertices and Edges end at
        /// once; the reversal set is cleared too, so no edge keeps a stale direction.
        /// </summary>
        public virtual void Clear()
        {
            this.mVertexRecords.Clear();
            this.mHeaderRecord.Next = this.mHeaderRecord;
            this.mHeaderRecord.Prev = this.mHeaderRecord;
            this.mEdgeCount = 0;
            this.mReversedEdges.Clear();
        }

        /// <summary>
        /// Returns the number of matching vertices; all of them are present, so all are removed.
        /// </summary>
        public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
        {
            List<TVertex> removeList = new List<TVertex>(this.Vertices.FindWhere(pred));
            this.RemoveVertices(removeList);
            return removeList.Count;
        }

        public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
        {
            if (pred == null)
            {
                throw new ArgumentNullException("predicate");
            }
            // Matches are collected in full before any removal, because RemoveEdge shrinks the
            // same lists that Edges reads by index.
            List<TEdge> removeList = new List<TEdge>(this.Edges.FindWhere(pred));
            this.RemoveEdges(removeList);
            return removeList.Count;
        }
        #endregion

        #region IReversibleEdgeListGraph Members

        /// <summary>
        /// For e = (a, b) not yet reversed, s = a and t = b: after the checks, e moves from a's
        /// list to b's, is added to mReversedEdges, and Source(e) becomes b. Reversing it again
        /// moves it back and deletes the entry. The edge count and self-loop counts are unchanged.
        /// </summary>
        public virtual void ReverseEdge(TEdge e)
        {
            bool reversed = this.mReversedEdges.ContainsKey(e);
            TVertex s = reversed ? e.Vertex2 : e.Vertex1;
            VertexRecord vrs;
            if (!this.mVertexRecords.TryGetValue(s, out vrs))
            {
                throw new VertexNotFoundException("Source vertex not in graph");
            }
            TVertex t = reversed ? e.Vertex1: e.Vertex2;
            VertexRecord vrt;
            if (!this.mVertexRecords.TryGetValue(t, out vrt))
            {
                throw new VertexNotFoundException("Target vertex not in graph");
            }
            // A self loop reverses to itself, so once it is confirmed to be in the graph nothing
            // changes and no EdgeReversed event fires.
            if (s.Equals(t))
            {
                if (! vrs.OutEdges.Contains(e))
                {
                    throw new ArgumentException("Edge is not in the graph");
                }
            }
            else
            {
                // We must make sure that removing e will not fail
                // before adding it to vrt's list for removal.
                if (!this.mAllowParallelEdges && this.OutEdges(t, s).Exists())
                {
                    throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
                }
                if (!vrs.OutEdges.Remove(e))
                {
                    throw new ArgumentException("Edge is not in the graph");
                }
                // Appended at the end, so after an earlier SortOutEdges on t the moved edge comes
                // last.
                vrt.OutEdges.Add(e);
                if (reversed)
                {
                    this.mReversedEdges.Remove(e);
                }
                else
                {
                    this.mReversedEdges.Add(e, true);
                }
                this.OnEdgeReversed(e);
            }
        }

        public void ReverseEdges(IEnumerable<TEdge> edges)
        {
            foreach (TEdge e in edges)
            {
                this.ReverseEdge(e);
            }
        }

        public event EdgeAction<TVertex, TEdge> EdgeReversed;

        /// <summary>
        /// The handler is copied to a local first so that an unsubscribe between the null check and
        /// the call cannot leave a null delegate to invoke; the other On methods follow the same
        /// pattern.
        /// </summary>
        protected virtual void OnEdgeReversed(TEdge e)
        {
            EdgeAction<TVertex, TEdge> del = this.EdgeReversed;
            if (del != null)
            {
                del(e);
            }
        }

        #endregion

        #region IEdgeReversibleGraph Members

        /// <summary>
        /// Matches are collected first because ReverseEdge moves edges into other vertices' lists,
        /// where a live Edges walk could meet an edge again and reverse it twice. Returns the
        /// number matched.
        /// </summary>
        public int ReverseEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
        {
            if (pred == null)
            {
                throw new ArgumentNullException("predicate");
            }
            List<TEdge> removeList = new List<TEdge>(this.Edges.FindWhere(pred));
            this.ReverseEdges(removeList);
            return removeList.Count;
        }

        #endregion

        #region IMutableDirectedAdjacencyListGraph Members

        public void ClearAdjEdges(TVertex v)
        {
            this.ClearOutEdges(v);
        }

        public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            return this.RemoveOutEdgeIf(v, pred);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// With reversed true, the edge is stored from Vertex2 to Vertex1 and recorded in
        /// mReversedEdges. All checks run before any change, so a thrown exception leaves the graph
        /// as it was, and a duplicate returns false without raising EdgeAdded.
        /// </summary>
        public virtual bool AddEdge(TEdge e, bool reversed)
        {
            TVertex s = reversed ? e.Vertex2: e.Vertex1;
            VertexRecord vrs;
            if (!this.mVertexRecords.TryGetValue(s, out vrs))
            {
                throw new VertexNotFoundException("Source vertex not in graph");
            }
            TVertex t = reversed ? e.Vertex1: e.Vertex2;
            VertexRecord vrt;
            if (! this.mVertexRecords.TryGetValue(t, out vrt))
            {
                throw new VertexNotFoundException("Target vertex not in graph");
            }
            bool parallelEdge;
            bool edgeExists = this.CheckEdge(e, vrs, vrt, out parallelEdge);
            // An edge already stored in the other direction sits in the other source's out-list,
            // so it is looked up under its current source.
            if (!edgeExists && !this.SkipEdgeChecks && reversed != this.mReversedEdges.ContainsKey(e))
            {
                edgeExists = this.ContainsEdge(e);
            }
            if (edgeExists)
            {
                return false;
            }
            // With parallel edges disallowed and e1 = (a, b) stored, adding e1 again returns false
            // above, while a new object e2 = (a, b) finds one parallel and throws here.
            if (parallelEdge && !this.mAllowParallelEdges)
            {
                throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
            }
            if (!this.mAllowSelfLoops && s.Equals(t))
            {
                throw new SelfLoopsNotAllowedException("Self loops not allowed");
            }
            this.mEdgeCount++;
            vrs.OutEdges.Add(e);
            if (s.Equals(t))
            {
                vrs.SelfLoopCount++;
            }
            if (reversed)
            {
                this.mReversedEdges.Add(e, true);
            }
            OnEdgeAdded(e);
            return true;
        }

        /// <summary>
        /// Scans the source's out edges once, counting those whose other end is t and stopping at
        /// the first edge equal to e. After that break the partial count does not matter, because
        /// the caller returns on a duplicate before reading parallelEdge.
        /// </summary>
        private bool CheckEdge(TEdge e, VertexRecord vrs,
            VertexRecord vrt, out bool parallelEdge)
        {
            if (this.SkipEdgeChecks)
            {
                parallelEdge = false;
                return false;
            }
            TVertex s = vrs.Vertex;
            TVertex t = vrt.Vertex;
            List<TEdge> outEdges = vrs.OutEdges;
            int parallelCount = 0;
            bool edgeExists = false;
            foreach (TEdge x in outEdges)
            {
                if (x.Opposite(s).Equals(t))
                {
                    parallelCount++;
                }
                if (x.Equals(e))
                {
                    edgeExists = true;
                    break;  // out of the foreach loop
                }
            }
            parallelEdge = (parallelCount > 0);
            return edgeExists;
        }

        /// <summary>
        /// Goes through RemoveOutEdgeIf and therefore through RemoveEdge, which keeps the edge
        /// count and self-loop count right and raises EdgeRemoved for each edge.
        /// </summary>
        public void ClearOutEdges(TVertex v)
        {
            this.RemoveOutEdgeIf(v, new AnyEdgePredicate<TVertex, TEdge>());
        }

        /// <summary>
        /// Matches from v's list are copied into a separate list before RemoveEdges runs, because
        /// RemoveEdge removes from that same list. Returns the number matched.
        /// </summary>
        public int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex,TEdge> pred)
        {
            if (pred == null)
            {
                throw new ArgumentNullException("predicate");
            }
            VertexRecord vr;
            if (!this.mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            List<TEdge> removeList = new List<TEdge>(vr.OutEdges.FindWhere(pred));
            this.RemoveEdges(removeList);
            return removeList.Count;
        }

        #endregion
        #endregion

        #region ISortable Members

        /// <summary>
        /// Copies and sorts the vertices, empties the chain by relinking the header to itself, then
        /// splices each record back at the tail in sorted order. Records, out-edge lists and the
        /// dictionary are untouched, and the returned sequence is the lazy Vertices walk.
        /// </summary>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            List<TVertex> verts = new List<TVertex>(this.Vertices);
            NgList.Sort(verts, comp);
            this.mHeaderRecord.Next = this.mHeaderRecord;
            this.mHeaderRecord.Prev = this.mHeaderRecord;
            foreach (TVertex v in verts)
            {
                VertexRecord vr = this.mVertexRecords[v];
                vr.Next = this.mHeaderRecord;
                vr.Prev = this.mHeaderRecord.Prev;
                this.mHeaderRecord.Prev.Next = vr;
                this.mHeaderRecord.Prev = vr;
            }
            return this.Vertices;
        }

        public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
        {
            return this.SortOutEdges(v, comp);
        }

        /// <summary>
        /// Sorts the record's own list in place, so the new order persists in OutEdges and Edges
        /// until later adds, reversals or sorts change it.
        /// </summary>
        public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
        {
            VertexRecord vr;
            if (!this.mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException("v");
            }
            List<TEdge> lstOutEdges = vr.OutEdges;
            NgList.Sort(lstOutEdges, comp);
            return lstOutEdges;
        }
        #endregion

        #region IObservable Members

        /// <summary>
        /// Raised after the record is indexed and linked, so handlers already see the vertex in the
        /// graph.
        /// </summary>
        public event VertexAction<TVertex> VertexAdded;

        protected virtual void OnVertexAdded(TVertex v)
        {
            VertexAction<TVertex> del = this.VertexAdded;
            if (del != null)
            {
                del(v);
            }
        }

        public event VertexAction<TVertex> VertexRemoved;

        protected virtual void OnVertexRemoved(TVertex v)
        {
            VertexAction<TVertex> del = this.VertexRemoved;
            if (del != null)
            {
                del(v);
            }
        }

        /// <summary>
        /// Raised after the edge is in its source's list and counted.
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeAdded;

        protected virtual void OnEdgeAdded(TEdge e)
        {
            EdgeAction<TVertex, TEdge> del = this.EdgeAdded;
            if (del != null)
            {
                del(e);
            }
        }

        /// <summary>
        /// Raised after the edge has left its list and the counts have been reduced.
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeRemoved;

        protected virtual void OnEdgeRemoved(TEdge e)
        {
            EdgeAction<TVertex, TEdge> del = this.EdgeRemoved;
            if (del != null)
            {
                del(e);
            }
        }
        #endregion

        #region VertexRecord Class
        /// <summary>
        /// Record for information about each vertex added to the network.
        /// Note that we create an empty record so that we don't have to check
        /// for a null record when we update the doubly linked list of vertices.
        /// </summary>
        private class VertexRecord
        {
            public TVertex Vertex // The vertex that this record represents
            {
                get;
                private set;
            }

            public int SelfLoopCount // Number of self loops associated with this vertex.
            {
                get;
                set;
            }

            public VertexRecord Next // The next vertex register in the overall vertex register regardless of type.
            {
                get;
                set;
            }

            public VertexRecord Prev // The previous vertex register in the overall vertex register regardless of type.
            {
                get;
                set;
            }

            /// <summary>
            /// Gets a list of the out edges for this vertex.
            /// </summary>
            public List<TEdge> OutEdges // List of edges that emanate from this vertex
            {
                get
                {
                    return mOutEdges;
                }
            }

            private readonly List<TEdge> mOutEdges;

            /// <summary>
            /// Non-empty constructor that represents a legitimate vertex record.
            /// </summary>
            /// <param name="v"></param>
            public VertexRecord(TVertex v)
            {
                this.Vertex = v;
                this.SelfLoopCount = 0;
                this.mOutEdges = new List<TEdge>();
                this.Next = null;
                this.Prev = null;
            }

            /// <summary>
            /// Empty constructor that represents the header record used for the global linked list of vertices.
            /// </summary>
            public VertexRecord()
            {
                this.Vertex = default(TVertex);
                this.SelfLoopCount = 0;
                // The header's out-edge list stays null because the header is never in
                // mVertexRecords, and Vertices and Edges step to Next before reading any record.
                this.mOutEdges = null;
                this.Next = this;
                this.Prev = this;
            }
        }

        #endregion
    }
}
