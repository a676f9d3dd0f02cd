/*
 * Keeps an undirected graph as a dictionary from each vertex to its record, with the records also
 * linked in a circular list around a header record that holds no vertex. Lookups go through the
 * dictionary, and ordered walks go through the ring. Each record holds its vertex's incident
 * edges. A normal edge is stored in both endpoints' lists, while a self-loop is stored once and
 * tallied in a per-record counter, so degree and edge enumeration can count each correctly. Every
 * add and remove updates the dictionary, the ring, the edge lists and the edge count together,
 * then raises the matching event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Predicates;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    /// <summary>
    /// Generic Graph
    /// </summary>
    /// <typeparam name="TVertex">Vertex Type</typeparam>
    /// <typeparam name="TEdge">Edge Type</typeparam>
    public class UGraph<TVertex, TEdge> : IMutableGraph<TVertex, TEdge>,
        IMutableVertexListGraph<TVertex, TEdge>,
        IMutableEdgeListGraph<TVertex, TEdge>,
        IMutableUndirectedAdjacencyListGraph<TVertex, TEdge>,
        ISortableVertexListGraph<TVertex, TEdge>,
        ISortableUndirectedAdjacencyListGraph<TVertex, TEdge>,
        Concepts.Traversals.IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Fixed at construction; AddEdge checks these flags only when an edge is added.
        /// </summary>
        bool mAllowSelfLoops;
        bool mAllowParallelEdges;
        /// <summary>
        /// Counts each edge once, although a non-loop edge sits in two lists; AddEdge and
        /// RemoveEdge keep it in step.
        /// </summary>
        int mEdgeCount;

        // For each vertex, store a vertex record
        // The first record in the list is the header record
        // For the last vertex, vNext is mHeaderRecord
        // For the first vertex, vPrev is mHeaderRecord
        private class VertexRecord
        {
            /// <summary>
            /// Holds every edge incident to this vertex, in insertion order unless SortUEdges
            /// reorders it; a self-loop appears here only once.
            /// </summary>
            private List<TEdge> mUEdgeList;

            public TVertex Vertex { get; private set; }
            /// <summary>
            /// Number of self-loops in UEdgeList; UDegree adds it so that each loop counts twice.
            /// </summary>
            public int SelfLoopCount { get; set; }
            public VertexRecord Next { get; set; }
            public VertexRecord Prev { get; set; }

            public List<TEdge> UEdgeList
            {
                get { return mUEdgeList; }
            }
            public VertexRecord(TVertex v)
            {
                Vertex = v;
                SelfLoopCount = 0;
                mUEdgeList = new List<TEdge>();
                Next = null;
                Prev = null;
            }
            /// <summary>
            /// Used only for the header record, whose Vertex is the type's default and is never
            /// reported.
            /// </summary>
            public VertexRecord()
            {
                Vertex = default(TVertex);
                SelfLoopCount = 0;
                mUEdgeList = new List<TEdge>();
                Next = null;
                Prev = null;
            }
        }
        /// <summary>
        /// Sentinel of the circular list: header.Next is the first vertex and header.Prev the last,
        /// and both point back to the header when the graph is empty.
        /// </summary>
        VertexRecord mHeaderRecord;

        /// <summary>
        /// Gives direct lookup of a vertex's record; its keys are exactly the vertices linked into
        /// the ring.
        /// </summary>
        Dictionary<TVertex, VertexRecord> mVertexRecords;

        /// <summary>
        /// When true, CheckEdge reports neither duplicates nor parallel edges, so AddEdge stores
        /// the edge again if it is already present; the self-loop rule still applies.
        /// </summary>
        public bool SkipEdgeChecks { get; set; }

        /// <summary>
        /// Defaults to no self-loops and parallel edges allowed.
        /// </summary>
        public UGraph()
            : this(false, true, 0)
            { }
        public UGraph(bool allowParallelEdges)
            : this(false, allowParallelEdges, 0)
            { }
        public UGraph(bool allowSelfLoops, bool allowParallelEdges)
            : this(allowSelfLoops, allowParallelEdges, 0)
            { }
        /// <summary>
        /// vertexCapacity only presizes the dictionary; the header is linked to itself so the ring
        /// starts empty.
        /// </summary>
        public UGraph(bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
        {
            mAllowSelfLoops = allowSelfLoops;
            mAllowParallelEdges = allowParallelEdges;
            mVertexRecords = new Dictionary<TVertex, VertexRecord>(vertexCapacity);
            mHeaderRecord = new VertexRecord();
            mHeaderRecord.Next = mHeaderRecord;
            mHeaderRecord.Prev = mHeaderRecord;
            mEdgeCount = 0;
            SkipEdgeChecks = false;
        }

        public bool IsDirected
        {
            get
            {
                return false;
            }
        }

        public bool AllowSelfLoops
        {
            get
            {
                return mAllowSelfLoops;
            }
        }

        public bool AllowParallelEdges
        {
            get
            {
                return mAllowParallelEdges;
            }
        }

        /// <summary>
        /// Vertex1 and Vertex2 are reported as source and target even though the graph is
        /// undirected.
        /// </summary>
        public TVertex Source(TEdge e)
        {
            return e.Vertex1;
        }

        public TVertex Target(TEdge e)
        {
            return e.Vertex2;
        }

        /// <summary>
        /// Returns Vertex1 unless it equals v, otherwise Vertex2; for a self-loop on v this yields
        /// v, and for a vertex not on the edge it yields Vertex1.
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            return !e.Vertex1.Equals(v) ? e.Vertex1 : e.Vertex2;
        }

        public int VertexCount
        {
            get
            {
                return mVertexRecords.Count;
            }
        }

        public bool IsVerticesEmpty
        {
            get
            {
                return mVertexRecords.Count == 0;
            }
        }

        /// <summary>
        /// Walks the ring lazily from the header, so the order is insertion order or the last
        /// SortVertices order; adding or removing vertices during enumeration changes the links
        /// being followed.
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                VertexRecord vr = mHeaderRecord;
                while (vr.Next != mHeaderRecord)
                {
                    vr = vr.Next;
                    yield return vr.Vertex;
                }
                yield break;
            }
        }

        public bool ContainsVertex(TVertex v)
        {
            return mVertexRecords.ContainsKey(v);
        }

        public int EdgeCount
        {
            get
            {
                return mEdgeCount;
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return mEdgeCount == 0;
            }
        }

        /// <summary>
        /// Lazy walk over every vertex's list; a self-loop is stored only at Vertex1 and so also
        /// comes out once.
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get
            {
                VertexRecord vr = mHeaderRecord;

                while (vr.Next != mHeaderRecord)
                {
                    vr = vr.Next;
                    TVertex v = vr.Vertex;
                    List<TEdge> edges = vr.UEdgeList;
                    int count = edges.Count;
                    for (int i = 0; i < count; i++)
                    {
                        TEdge e = edges[i];
                        // each edge is stored at both ends; report it once, at its first vertex
                        if (e.Vertex1.Equals(v))
                        {
                            yield return e;
                        }
                    }
                }
                yield break;
            }
        }

        /// <summary>
        /// Returns false if either endpoint is missing; otherwise it searches the shorter of the
        /// two endpoint lists, which holds the edge if the graph does, with TEdge equality.
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            TVertex v = e.Vertex1;
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
            {
                return false;
            }
            TVertex v2 = e.Vertex2;
            VertexRecord vr2;
            if (!mVertexRecords.TryGetValue(v2, out vr2))
            {
                return false;
            }
            bool found = vr.UEdgeList.Count < vr2.UEdgeList.Count ? vr.UEdgeList.Contains(e) : vr2.UEdgeList.Contains(e);
            return found;
        }

        public int AdjDegree(TVertex v)
        {
            return UDegree(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return IsUEdgesEmpty(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return UEdges(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return UEdges(u, v);
        }

        /// <summary>
        /// Each self-loop is in the list once and in SelfLoopCount once, so it adds two. Example:
        /// one edge to another vertex plus one self-loop gives 2 + 1 = 3.
        /// </summary>
        public int UDegree(TVertex v)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            return vr.UEdgeList.Count + vr.SelfLoopCount;
        }

        public bool IsUEdgesEmpty(TVertex v)
        {
            return UDegree(v) == 0;
        }

        /// <summary>
        /// Returns the record's own list rather than a copy, so later edge changes at v show up
        /// through it.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            return vr.UEdgeList;
        }

        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            // Filters u's incident edges with the connects predicate built for the pair and this
            // graph.
            return UEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
        }

        /// <summary>
        /// A vertex already present is left in place: no event, result false.
        /// </summary>
        public virtual bool AddVertex(TVertex v)
        {
            bool added = false;
            if (!mVertexRecords.ContainsKey(v))
            {
                VertexRecord newr = new VertexRecord(v);
                mVertexRecords.Add(v, newr);
                // put at end of list
                newr.Next = mHeaderRecord;
                newr.Prev = mHeaderRecord.Prev;
                mHeaderRecord.Prev.Next = newr;
                mHeaderRecord.Prev = newr;
                OnVertexAdded(v);
                added = true;
            }
            return added;
        }

        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            int num = 0;
            foreach (TVertex v in vertices)
            {
                if (AddVertex(v))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Absent vertices return false without an event.
        /// </summary>
        public virtual bool RemoveVertex(TVertex v)
        {
            bool removed = false;
            VertexRecord vr;
            if (mVertexRecords.TryGetValue(v, out vr))
            {
                // Edges must go first: it removes them from the neighbours' lists, the edge count
                // and raises EdgeRemoved for each, and it needs the vertex still in the
                // dictionary.
                ClearUEdges(v);
                // Unlinks the record from the ring by joining its neighbours.
                vr.Prev.Next = vr.Next;
                vr.Next.Prev = vr.Prev;
                mVertexRecords.Remove(v);
                OnVertexRemoved(v);
                removed = true;
            }
            return removed;
        }

        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            int num = 0;
            foreach (TVertex v in vertices)
            {
                if (RemoveVertex(v))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Adds the specified edge to the graph.
        /// </summary>
        /// <param name="e">the edge to add.</param>
        /// <returns>Returns true if the edge was added.</returns>
        public virtual bool AddEdge(TEdge e)
        {
            // Both endpoints must already be vertices; neither is added automatically.
            TVertex v1 = e.Vertex1;
            VertexRecord vr1;
            if (!mVertexRecords.TryGetValue(v1, out vr1))
            {
                throw new VertexNotFoundException("Vertex1 not in graph");
            }
            TVertex v2 = e.Vertex2;
            VertexRecord vr2;
            if (!mVertexRecords.TryGetValue(v2, out vr2))
            {
                throw new VertexNotFoundException("Vertex2 not in graph");
            }
            bool parallelEdge;
            // found means this edge is already stored, and parallelEdge means an edge already
            // joins the two endpoints.
            bool found = CheckEdge(e, vr1, vr2, out parallelEdge);
            if (found)
            {
                // Re-adding an existing edge returns false with no exception or event, even if
                // parallel edges are disallowed.
                return false;
            }
            else
            {
                // A parallel edge is tested before a self-loop, so a second self-loop on a vertex
                // that forbids both throws ParallelEdgeNotAllowedException.
                if (parallelEdge && !mAllowParallelEdges)
                {
                    throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
                }
                if (!mAllowSelfLoops && v1.Equals(v2))
                {
                    throw new SelfLoopsNotAllowedException("Self loops not allowed");
                }
            }
            mEdgeCount++;
            vr1.UEdgeList.Add(e);
            // A self-loop goes into the list once and is tallied in SelfLoopCount, so Edges and
            // UDegree treat it correctly.
            if (v1.Equals(v2))
            {
                vr1.SelfLoopCount++;
            }
            else
            {
                vr2.UEdgeList.Add(e);
            }
            OnEdgeAdded(e);
            return true;
        }

        /// <summary>
        /// Scans only the shorter endpoint list and stops at the first equal edge, so parallelEdge
        /// reflects only the edges seen before that point.
        /// </summary>
        bool CheckEdge(TEdge e, VertexRecord vr1, VertexRecord vr2, out bool parallelEdge)
        {
            if (SkipEdgeChecks)
            {
                parallelEdge = false;
                return false;
            }

            List<TEdge> edges = vr1.UEdgeList;
            TVertex v1 = vr1.Vertex;
            TVertex v2 = vr2.Vertex;
            // Swaps roles so the scan runs over the shorter list from that vertex. Example: 5
            // edges at vr1 and 2 at vr2 means the 2 edges of vr2 are scanned, looking for the far
            // end at vr1's vertex.
            if (vr2.UEdgeList.Count < vr1.UEdgeList.Count)
            {
                edges = vr2.UEdgeList;
                v1 = vr2.Vertex;
                v2 = vr1.Vertex;
            }
            int count = 0;
            bool found = false;
            foreach (TEdge ue in edges)
            {
                // Counts stored edges that already join the two endpoints; any such edge makes the
                // new one parallel.
                if (GraphUtilities.Opposite<TVertex, TEdge>(ue, v1).Equals(v2))
                {
                    count++;
                }
                if (ue.Equals(e))
                {
                    found = true;
                    break;
                }
            }
            parallelEdge = count > 0;
            return found;
        }

        /// <summary>
        /// Counts only the edges actually added; an exception from AddEdge stops the loop, and
        /// edges added before it stay in the graph.
        /// </summary>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int num = 0;
            foreach (TEdge e in edges)
            {
                if (AddEdge(e))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns false when an endpoint is missing or the edge is not in Vertex1's list; the
        /// count and events change only on success.
        /// </summary>
        public virtual bool RemoveEdge(TEdge e)
        {
            bool removed = false;
            VertexRecord vr1, vr2;
            if (mVertexRecords.TryGetValue(e.Vertex1, out vr1)
                && mVertexRecords.TryGetValue(e.Vertex2, out vr2))
            {
                removed = vr1.UEdgeList.Remove(e);
                if (removed)
                {
                    // A self-loop was stored once, so only its counter is undone; otherwise the
                    // copy at Vertex2 is removed too.
                    if (GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
                    {
                        vr1.SelfLoopCount--;
                    }
                    else
                    {
                        vr2.UEdgeList.Remove(e);
                    }
                    mEdgeCount--;
                    OnEdgeRemoved(e);
                }
            }
            return removed;
        }

        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int num = 0;
            foreach (TEdge e in edges)
            {
                if (RemoveEdge(e))
                {
                    num++;
                }
            }
            return num;
        }

        // <summary>
        /// Completely clears the graph, removing all vertices and edges. 
        /// </summary>
        public virtual void Clear()
        {
            // Drops all records and empties the ring in one step; no VertexRemoved or EdgeRemoved
            // events are raised.
            mVertexRecords.Clear();
            mHeaderRecord.Next = mHeaderRecord;
            mHeaderRecord.Prev = mHeaderRecord;
            mEdgeCount = 0;
        }

        /// <summary>
        /// Removes all vertices that satisfy the predicate. 
        /// </summary>
        /// <param name="pred">predicate that identifies vertices to remove</param>
        /// <returns>removed vertex count</returns>
        public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
        {
            // Matches are copied out first because removing a vertex relinks the ring that
            // Vertices walks. The result is the match count, which equals the removals since each
            // vertex is present once.
            List<TVertex> temp = new List<TVertex>(Vertices.FindWhere(pred));
            RemoveVertices(temp);
            return temp.Count;
        }

        /// <summary>
        /// Removes all edges that satisfy the predicate from the graph. 
        /// </summary>
        /// <param name="predicate">predicate that identifies edges to remove</param>
        /// <returns>removed edge count</returns>
        public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
        {
            // The exception names the parameter "predicate", although the parameter is called
            // pred.
            if (pred == null)
            {
                throw new ArgumentNullException("predicate");
            }
            // Edges is enumerated lazily over live lists, so matches are collected before any edge
            // is removed.
            List<TEdge> temp = new List<TEdge>(Edges.FindWhere(pred));
            RemoveEdges(temp);
            return temp.Count;
        }

        /// <summary>
        /// Clears all adjacent edge from vertex v.
        /// </summary>
        /// <param name="v">vertex to clear</param>
        public void ClearAdjEdges(TVertex v)
        {
            ClearUEdges(v);
        }

        /// <summary>
        /// Removes all adjacent edges of vertex v that satisfy the predicate. 
        /// </summary>
        /// <param name="v">vertex to which adjacent edges should be removed</param>
        /// <param name="pred">predicate that identifies edges to remove</param>
        /// <returns>removed edge count</returns>
        public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            return RemoveUEdgeIf(v, pred);
        }

        /// <summary>
        /// Clears all undirected edges from vertex v.
        /// </summary>
        /// <param name="v">vertex to clear</param>
        public void ClearUEdges(TVertex v)
        {
            // The match-all predicate turns the filtered removal into removal of every edge at v,
            // and RemoveVertex depends on this.
            RemoveUEdgeIf(v, new AnyEdgePredicate<TVertex, TEdge>());
        }

        /// <summary>
        /// Removes all undirected edges of vertex v that satisfy the predicate. 
        /// </summary>
        /// <param name="v">vertex to which undirected adjacent edges should be removed</param>
        /// <param name="pred">predicate that identifies edges to remove</param>
        /// <returns>removed edge count</returns>
        public int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            if (pred == null)
            {
                throw new ArgumentNullException("predicate");
            }
            VertexRecord vr;
            // Throws VertexNotFoundException for an unknown vertex rather than returning 0.
            if (!mVertexRecords.TryGetValue(v, out vr))
            {
                throw new VertexNotFoundException(v.ToString());
            }
            // Copied because RemoveEdges deletes from this very list; a non-loop edge is also
            // removed from its other endpoint's list.
            List<TEdge> temp = new List<TEdge>(vr.UEdgeList.FindWhere(pred));
            RemoveEdges(temp);
            return temp.Count;
        }

        /// <summary>
        /// Sorts a copy of the vertex order, then rebuilds the ring by appending each record in
        /// sorted order. The dictionary and the edge lists are untouched, and the live Vertices
        /// sequence is returned.
        /// </summary>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            List<TVertex> alist = new List<TVertex>(Vertices);
            NgList.Sort(alist, comp);
            // Resets the header to an empty ring; every record is appended again below, so none is
            // lost.
            mHeaderRecord.Next = mHeaderRecord;
            mHeaderRecord.Prev = mHeaderRecord;
            foreach (TVertex v in alist)
            {
                VertexRecord vr = mVertexRecords[v];
                vr.Next = mHeaderRecord;
                vr.Prev = mHeaderRecord.Prev;
                mHeaderRecord.Prev.Next = vr;
                mHeaderRecord.Prev = vr;
            }
            return Vertices;
        }

        public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
        {
            return SortUEdges(v, comp);
        }

        /// <summary>
        /// Sorts v's stored edge list in place, which changes the order later seen by UEdges and,
        /// at v, by Edges; the lists at the other endpoints keep their order.
        /// </summary>
        public IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
            {
                // The message is the literal "v", not the vertex's value.
                throw new VertexNotFoundException("v");
            }
            List<TEdge> ll = vr.UEdgeList;
            NgList.Sort(ll, comp);
            return ll;
        }

        #region Events and Handlers

        public event VertexAction<TVertex> VertexAdded;
        /// <summary>
        /// called when vertex is added
        /// </summary>
        /// <param name="v">added vertex</param>
        protected virtual void OnVertexAdded(TVertex v)
        {
            // The handler list is copied to a local first, so a handler removed after the null
            // check cannot leave a null to invoke; events fire only after the graph state is
            // updated.
            VertexAction<TVertex> action = VertexAdded;
            if (action != null)
            {
                action(v);
            }
        }

        public event VertexAction<TVertex> VertexRemoved;
        /// <summary>
        /// called when vertex is removed
        /// </summary>
        /// <param name="v">removed vertex</param>
        protected virtual void OnVertexRemoved(TVertex v)
        {
            VertexAction<TVertex> action = VertexRemoved;
            if (action != null)
            {
                action(v);
            }
        }

        public event EdgeAction<TVertex, TEdge> EdgeAdded;
        /// <summary>
        /// called when edge is added
        /// </summary>
        /// <param name="e">added edge</param>
        protected virtual void OnEdgeAdded(TEdge e)
        {
            EdgeAction<TVertex, TEdge> action = EdgeAdded;
            if (action != null)
            {
                action(e);
            }
        }

        public event EdgeAction<TVertex, TEdge> EdgeRemoved;
        /// <summary>
        /// called when edge is removed
        /// </summary>
        /// <param name="e">removed edge</param>
        protected virtual void OnEdgeRemoved(TEdge e)
        {
            EdgeAction<TVertex, TEdge> action = EdgeRemoved;
            if (action != null)
            {
                action(e);
            }
        }
        #endregion
    }
}
