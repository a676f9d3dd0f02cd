/*
 * Keeps a directed graph over vertices 0 to vertexCount - 1 in a square matrix whose cell [source,
 * target] holds at most one edge, so parallel edges are rejected while edges in opposite
 * directions can coexist. A dictionary maps every stored edge to a flag saying whether it
 * currently runs from Vertex2 to Vertex1, and it doubles as the edge set: EdgeCount, ContainsEdge
 * and the removal guards all read it. Per-vertex in- and out-degree arrays are updated alongside
 * every change, so degree queries never rescan the matrix. All mutation funnels through AddEdge(e,
 * reversed), RemoveEdge and ReverseEdge, which raise their events only after the matrix,
 * dictionary and counters agree.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// Bidirectional matrix graph.
    /// </summary>
    /// <typeparam name="TEdge">The concrete type of the edges of the graph.</typeparam>
    public sealed class BidirectionalMatrixGraph<TEdge> :
        IMutableEdgeListGraph<int, TEdge>, IMutableBidirectionalAdjacencyListGraph<int, TEdge>
            where TEdge : class, IEdge<int>
    {
        /// <summary>
        /// <see cref="IGraph{TVertex,TEdge}.Opposite"/>
        /// </summary>
        public int Opposite(TEdge e, int v)
        {
            return GraphUtilities.Opposite(e, v);
        }

        /// <summary>
        /// <see cref="IGraph{TVertex,TEdge}.Source"/>
        /// </summary>
        public int Source(TEdge e)
        {
            // Reads the dictionary by indexer, so an edge that is not in the graph throws
            // KeyNotFoundException rather than returning a vertex. The flag false means the edge
            // runs Vertex1 to Vertex2; for Vertex1 = 2 and Vertex2 = 5 added with reversed = true,
            // Source returns 5 and Target returns 2.
            if (!mReversed[e])
            {
                return e.Vertex1;
            }

            return e.Vertex2;
        }

        /// <summary>
        /// <see cref="IGraph{TVertex,TEdge}.Target"/>
        /// </summary>
        public int Target(TEdge e)
        {
            // Mirror of Source: the same flag picks the other endpoint, and an unknown edge throws
            // in the same way.
            if (!mReversed[e])
            {
                return e.Vertex2;
            }

            return e.Vertex1;
        }

        #region private state

        private readonly int mVertexCount;
        private readonly bool mAllowSelfLoops;
        /// <summary>
        /// Row is the current source and column the current target; a null cell means no edge.
        /// Every key of mReversed sits in exactly one cell, and ReverseEdge moves it between [u, v]
        /// and [v, u].
        /// </summary>
        private readonly TEdge[,] mEdges;
        /// <summary>
        /// Value true means the edge is stored from Vertex2 to Vertex1. Its keys are the graph's
        /// edge set, so EdgeCount is its Count.
        /// </summary>
        private readonly Dictionary<TEdge, bool> mReversed;
        /// <summary>
        /// Maintained step by step by AddEdge, RemoveEdge and ReverseEdge rather than recounted
        /// from the matrix; any new mutation path must update both arrays or Degree and the
        /// emptiness checks drift from the matrix.
        /// </summary>
        private readonly int[] mInDegree;
        private readonly int[] mOutDegree;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="vertexCount">The number of vertices.</param>
        public BidirectionalMatrixGraph(int vertexCount) : this(vertexCount, true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="vertexCount">The number of vertices.</param>
        /// <param name="allowSelfLoops">
        /// <see langword="true"/> if the graph is allowed to have self-loops; 
        /// otherwise, <see langword="false"/>.
        /// </param>
        public BidirectionalMatrixGraph(int vertexCount, bool allowSelfLoops)
        {
            // Zero or negative sizes are rejected before any allocation; the matrix needs
            // vertexCount squared cells, so 1000 vertices allocate a million edge references.
            if (vertexCount <= 0)
                throw new ArgumentOutOfRangeException("vertexCount");

            mVertexCount = vertexCount;
            mAllowSelfLoops = allowSelfLoops;
            mEdges = new TEdge[vertexCount, vertexCount];
            mReversed = new Dictionary<TEdge, bool>();
            mInDegree = new int[vertexCount];
            mOutDegree = new int[vertexCount];
        }

        #region IGraph<int,TEdge> Members

        /// <summary>
        /// <see cref="IGraph{TVertex,TEdge}.IsDirected"/>
        /// </summary>
        public bool IsDirected
        {
            get { return true; }
        }

        #endregion

        #region IEdgeListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.AllowSelfLoops"/>
        /// </summary>
        public bool AllowSelfLoops
        {
            get { return mAllowSelfLoops; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.AllowParallelEdges"/>
        /// </summary>
        public bool AllowParallelEdges
        {
            get { return false; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.EdgeAdded"/>
        /// </summary>
        public event EdgeAction<int, TEdge> EdgeAdded;

        private void OnEdgeAdded(TEdge e)
        {
            // Copying the delegate to a local before the null check keeps a handler unsubscribed
            // on another thread between the check and the call from causing a null invocation.
            EdgeAction<int, TEdge> ev = EdgeAdded;

            if (ev != null)
            {
                ev(e);
            }
        }

        /// <summary>
        /// <see cref="IMutableEdgeListGraph{TVertex,TEdge}.AddEdge(TEdge)"/>
        /// </summary>
        public bool AddEdge(TEdge e)
        {
            // Adds the edge in its natural direction, Vertex1 to Vertex2.
            return AddEdge(e, false);
        }

        /// <summary>
        /// <see cref="IMutableEdgeListGraph{TVertex,TEdge}.AddEdges"/>
        /// </summary>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int addedCount = 0;

            // An exception from AddEdge stops the loop and leaves the edges added so far in place;
            // edges already present are skipped and not counted.
            foreach (TEdge e in edges)
            {
                if (AddEdge(e))
                    addedCount++;
            }

            return addedCount;
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.EdgeRemoved"/>
        /// </summary>
        public event EdgeAction<int, TEdge> EdgeRemoved;

        private void OnEdgeRemoved(TEdge e)
        {
            // Same local-copy pattern as OnEdgeAdded.
            EdgeAction<int, TEdge> ev = EdgeRemoved;

            if (ev != null)
            {
                ev(e);
            }
        }

        /// <summary>
        /// <see cref="IMutableEdgeListGraph{TVertex,TEdge}.RemoveEdge"/>
        /// </summary>
        public bool RemoveEdge(TEdge e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            bool removed = false;
            bool reversed;

            // An edge that is not a key is reported as not removed, with no exception and no
            // event.
            if (mReversed.TryGetValue(e, out reversed))
            {
                // Recomputes the current source from the flag so the right cell is cleared after
                // any number of reversals.
                int u = (reversed) ? e.Vertex2 : e.Vertex1;
                int v = GraphUtilities.Opposite(e, u);

                mEdges[u, v] = default(TEdge);
                mReversed.Remove(e);

                // Counters are adjusted before the event, so handlers already see the post-removal
                // degrees.
                mInDegree[v]--;
                mOutDegree[u]--;

                OnEdgeRemoved(e);

                removed = true;
            }

            return removed;
        }

        /// <summary>
        /// <see cref="IMutableEdgeListGraph{TVertex,TEdge}.RemoveEdges"/>
        /// </summary>
        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int removedCount = 0;

            foreach (TEdge e in edges)
            {
                if (RemoveEdge(e))
                    removedCount++;
            }

            return removedCount;
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.VertexCount"/>
        /// </summary>
        public int VertexCount
        {
            get { return mVertexCount; }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.IsVerticesEmpty"/>
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { return (mVertexCount == 0); }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.Vertices"/>
        /// </summary>
        public IEnumerable<int> Vertices
        {
            get
            {
                // Vertices are simply the integers 0 to VertexCount - 1, produced lazily.
                for (int i = 0; i < VertexCount; i++)
                    yield return i;
            }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.ContainsVertex"/>
        /// </summary>
        public bool ContainsVertex(int v)
        {
            // Range check only; every index in range is a vertex whether or not it has edges.
            return ((v >= 0) && v < mVertexCount);
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.EdgeCount"/>
        /// </summary>
        public int EdgeCount
        {
            get { return mReversed.Count; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.IsEdgesEmpty"/>
        /// </summary>
        public bool IsEdgesEmpty
        {
            get { return EdgeCount == 0; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.Edges"/>
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get
            {
                // Row-major scan over all n squared cells, so edges come ordered by current source
                // then target, and the cost grows with the square of the vertex count regardless
                // of how many edges exist.
                for (int v = 0; v < VertexCount; v++)
                {
                    for (int vv = 0; vv < VertexCount; vv++)
                    {
                        TEdge e = mEdges[v, vv];

                        if (e != null)
                            yield return e;
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.ContainsEdge"/>
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            return mReversed.ContainsKey(e);
        }

        /// <summary>
        /// <see cref="IMutableEdgeListGraph{TVertex,TEdge}.RemoveEdgeIf"/>
        /// </summary>
        public int RemoveEdgeIf(IEdgePredicate<int, TEdge> pred)
        {
            List<TEdge> removableEdges = new List<TEdge>();

            // Matching edges are gathered first and removed afterwards, so the predicate is tested
            // over the full scan before any cell changes.
            foreach (TEdge e in Edges)
            {
                if (pred.Test(e))
                    removableEdges.Add(e);
            }

            RemoveEdges(removableEdges);

            return removableEdges.Count;
        }

        #endregion

        #region IAdjacencyListGraph<int,TEdge> Members

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjDegree"/>
        /// </summary>
        public int AdjDegree(int v)
        {
            return OutDegree(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.IsAdjEdgesEmpty"/>
        /// </summary>
        public bool IsAdjEdgesEmpty(int v)
        {
            return IsOutEdgesEmpty(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(int v)
        {
            return OutEdges(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges(TVertex, TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(int u, int v)
        {
            return OutEdges(u, v);
        }

        /// <summary>
        /// <see cref="IMutableAdjacencyListGraph{TVertex,TEdge}.ClearAdjEdges"/>
        /// </summary>
        public void ClearAdjEdges(int v)
        {
            ClearOutEdges(v);
        }

        /// <summary>
        /// <see cref="IMutableAdjacencyListGraph{TVertex,TEdge}.RemoveAdjEdgeIf"/>
        /// </summary>
        public int RemoveAdjEdgeIf(int v, IEdgePredicate<int, TEdge> pred)
        {
            return RemoveOutEdgeIf(v, pred);
        }

        #endregion

        #region IDirectedAdjacencyListGraph<int,TEdge> Members

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutDegree"/>
        /// </summary>
        public int OutDegree(int v)
        {
            // Indexes the array directly; a vertex outside 0 to VertexCount - 1 throws
            // IndexOutOfRangeException.
            return mOutDegree[v];
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.IsOutEdgesEmpty"/>
        /// </summary>
        public bool IsOutEdgesEmpty(int v)
        {
            return OutDegree(v) == 0;
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> OutEdges(int v)
        {
            // Scans row v; because the method is an iterator, an out-of-range v only throws once
            // enumeration starts.
            for (int vv = 0; vv < mVertexCount; vv++)
            {
                TEdge e = mEdges[v, vv];

                if (e != null)
                    yield return e;
            }
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex,TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> OutEdges(int u, int v)
        {
            // At most one edge can run from u to v, so this yields zero or one edge.
            TEdge e = mEdges[u, v];

            if (e != null)
                yield return e;
        }

        /// <summary>
        /// <see cref="IMutableDirectedAdjacencyListGraph{TVertex,TEdge}.ReverseEdge"/>
        /// </summary>
        public void ReverseEdge(TEdge e)
        {
            if (e == null)
                throw new ArgumentNullException("edge");

            bool reversed;

            // Unlike RemoveEdge, which returns false, reversing an edge that is not in the graph
            // is an error.
            if (!mReversed.TryGetValue(e, out reversed))
                throw new EdgeNotFoundException("e");

            int u = (reversed) ? e.Vertex2 : e.Vertex1;
            int v = GraphUtilities.Opposite(e, u);

            // The transposed cell must be empty because the matrix holds one edge per direction;
            // the check comes before any write, so a failure leaves the graph unchanged.
            if (mEdges[v, u] != null && u != v)
                throw new ParallelEdgeNotAllowedException("e");

            // Clears the old cell, places the edge in the transposed cell and flips the flag, so
            // Source and Target swap from now on.
            mEdges[u, v] = default(TEdge);
            mEdges[v, u] = e;
            mReversed[e] = !reversed;

            // Example: reversing an edge from 1 to 3 moves one out-degree from vertex 1 to vertex
            // 3 and one in-degree from vertex 3 to vertex 1.
            mOutDegree[u]--;
            mInDegree[u]++;
            mInDegree[v]--;
            mOutDegree[v]++;

            OnEdgeReversed(e);
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.EdgeReversed"/>
        /// </summary>
        public event EdgeAction<int, TEdge> EdgeReversed;

        private void OnEdgeReversed(TEdge e)
        {
            // Same local-copy pattern as OnEdgeAdded.
            EdgeAction<int, TEdge> ev = EdgeReversed;

            if (ev != null)
            {
                ev(e);
            }
        }

        #endregion

        #region IMutableDirectedAdjacencyListGraph<int,TEdge> Members

        /// <summary>
        /// <see cref="IMutableBidirectionalAdjacencyListGraph{TVertex,TEdge}.AddEdge(TEdge, bool)"/>
        /// </summary>
        public bool AddEdge(TEdge e, bool reversed)
        {
            if (e == null)
                throw new ArgumentNullException("edge");

            // The reversed flag picks which endpoint is the source: false stores Vertex1 as the
            // source row, true stores Vertex2.
            int v = (reversed) ? e.Vertex2 : e.Vertex1;
            int w = GraphUtilities.Opposite(e, v);

            // Both endpoints are validated before the membership lookup, so even an edge already
            // in the graph throws here if its endpoints are out of range.
            if (!ContainsVertex(v))
                throw new VertexNotFoundException("source vertex not in graph");
            if (!ContainsVertex(w))
                throw new VertexNotFoundException("target vertex not in graph");

            bool added = false;

            // An edge already present returns false without error, whatever direction is
            // requested.
            if (!mReversed.ContainsKey(e))
            {
                TEdge e1 = mEdges[v, w];

                // A different edge already occupying [v, w] is rejected; nothing has been written
                // yet, so the graph is unchanged.
                if (e1 != null)
                    throw new ParallelEdgeNotAllowedException();

                if (!mAllowSelfLoops && (v == w))
                    throw new SelfLoopsNotAllowedException("Self loops not allowed");

                mEdges[v, w] = e;
                mReversed[e] = reversed;
                // For a self-loop v equals w, so the same vertex gains one in-degree and one
                // out-degree.
                mInDegree[w]++;
                mOutDegree[v]++;

                OnEdgeAdded(e);

                added = true;
            }

            return added;
        }

        /// <summary>
        /// <see cref="IMutableDirectedAdjacencyListGraph{TVertex,TEdge}.ClearOutEdges"/>
        /// </summary>
        public void ClearOutEdges(int v)
        {
            // Removing inside the loop works because each iteration reads its cell fresh and
            // RemoveEdge clears only the cell just read. There is no range check, so a bad v
            // throws IndexOutOfRangeException.
            for (int vv = 0; vv < VertexCount; vv++)
            {
                TEdge e = mEdges[v, vv];

                if (e != null)
                    RemoveEdge(e);
            }
        }

        /// <summary>
        /// <see cref="IMutableDirectedAdjacencyListGraph{TVertex,TEdge}.RemoveOutEdgeIf"/>
        /// </summary>
        public int RemoveOutEdgeIf(int v, IEdgePredicate<int, TEdge> pred)
        {
            int removedCount = 0;

            for (int vv = 0; vv < VertexCount; vv++)
            {
                TEdge e = mEdges[v, vv];

                if (e != null)
                {
                    // The predicate sees only non-null cells; each removal raises EdgeRemoved
                    // before the scan continues.
                    if (pred.Test(e))
                    {
                        RemoveEdge(e);
                        removedCount++;
                    }
                }
            }

            return removedCount;
        }

        #endregion

        #region IBidirectionalAdjacencyListGraph<int,TEdge> Members

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.Degree"/>
        /// </summary>
        public int Degree(int v)
        {
            // A self-loop at v contributes 2, once as an in-edge and once as an out-edge.
            return InDegree(v) + OutDegree(v);
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InDegree"/>
        /// </summary>
        public int InDegree(int v)
        {
            return mInDegree[v];
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.IsInEdgesEmpty"/>
        /// </summary>
        public bool IsInEdgesEmpty(int v)
        {
            return InDegree(v) == 0;
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> InEdges(int v)
        {
            // Scans column v, the edges whose current target is v.
            for (int vv = 0; vv < VertexCount; vv++)
            {
                TEdge e = mEdges[vv, v];

                if (e != null)
                    yield return e;
            }
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex,TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> InEdges(int u, int v)
        {
            // Indexed [v, u], so this yields the edge whose current source is v and target is u,
            // if one is stored.
            TEdge e = mEdges[v, u];

            if (e != null)
                yield return e;
        }

        /// <summary>
        /// <see cref="IMutableBidirectionalAdjacencyListGraph{TVertex,TEdge}.ClearEdges"/>
        /// </summary>
        public void ClearEdges(int v)
        {
            // Out-edges go first; a self-loop at v is removed then, so the in-edge pass finds its
            // cell empty and does not remove it twice.
            ClearOutEdges(v);
            ClearInEdges(v);
        }

        /// <summary>
        /// <see cref="IMutableBidirectionalAdjacencyListGraph{TVertex,TEdge}.ClearInEdges"/>
        /// </summary>
        public void ClearInEdges(int v)
        {
            // An out-of-range v throws VertexNotFoundException here rather than an index error.
            if (!ContainsVertex(v))
                throw new VertexNotFoundException("v");

            for (int vv = 0; vv < VertexCount; vv++)
            {
                TEdge e = mEdges[vv, v];

                if (e != null)
                    RemoveEdge(e);
            }
        }

        /// <summary>
        /// <see cref="IMutableBidirectionalAdjacencyListGraph{TVertex,TEdge}.RemoveInEdgeIf"/>
        /// </summary>
        public int RemoveInEdgeIf(int v, IEdgePredicate<int, TEdge> pred)
        {
            if (!ContainsVertex(v))
                throw new VertexNotFoundException("v");
            if (pred == null)
                throw new ArgumentNullException("predicate");

            int removedCount = 0;

            // Scans column v; matching edges are removed immediately, each raising EdgeRemoved,
            // and the count covers only edges the predicate accepted.
            for (int uu = 0; uu < VertexCount; uu++)
            {
                TEdge e = mEdges[uu, v];

                if (e != null)
                {
                    if (pred.Test(e))
                    {
                        RemoveEdge(e);
                        removedCount++;
                    }
                }
            }

            return removedCount;
        }

        #endregion
    }
}
