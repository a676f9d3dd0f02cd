/*
 * Holds a fixed directed graph in two flat edge arrays: one grouped so each vertex's outgoing
 * edges form a contiguous slice, the other grouped so each vertex's incoming edges do. A
 * per-vertex record stores the start and end indexes of both slices, so degree queries are a
 * subtraction and edge enumeration is a slice walk. Edge direction comes from a dictionary whose
 * key set marks edges running from Vertex2 to Vertex1. Nothing is added or removed after
 * construction; the sort methods only reorder vertices or a single slice in place, which keeps
 * every record's bounds valid.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Predicates;
using i2.Notebook.NuGraph.Concepts.Collections;
using i2.Notebook.NuGraph.Collections;



namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// A bidirectional sparse matrix graph that efficiency stores 
    /// row major and column major ordered adjacency list.  
    /// The only trade-off is protection of vertex, edge collections.
    /// </summary>
    /// <typeparam name="TVertex">The concrete type of the vertices of the graph.</typeparam>
    /// <typeparam name="TEdge">The concrete type of the edges of the graph.</typeparam>
    public sealed class BidirectionalSparseMatrixGraph<TVertex, TEdge> :
        ISortableVertexListGraph<TVertex, TEdge>, ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// <see cref="IGraph{TVertex, TEdge}.Source"/>
        /// </summary>
        public TVertex Source(TEdge e)
        {
            // Only presence in mReversedEdges matters; the stored bool is never read. An edge
            // unknown to the graph is treated as unreversed and returns Vertex1.
            if (!mReversedEdges.ContainsKey(e))
            {
                return e.Vertex1;
            }
            return e.Vertex2;
        }
        
        /// <summary>
        /// <see cref="IGraph{TVertex, TEdge}.Target"/>
        /// </summary>
        public TVertex Target(TEdge e)
        {
            // Same presence test as Source, choosing the other endpoint.
            if (!mReversedEdges.ContainsKey(e))
            {
                return e.Vertex2;
            }
            return e.Vertex1;
        }
        
        /// <summary>
        /// <see cref="IGraph{TVertex, TEdge}.Opposite"/>
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            // Returns Vertex1 for any v that is not Vertex1, even one that is not an endpoint; for
            // an edge (4, 7), Opposite(e, 7) and Opposite(e, 9) both give 4, and Opposite(e, 4)
            // gives 7.
            if (!e.Vertex1.Equals(v))
                return e.Vertex1;
            return e.Vertex2;
        }

        /// <summary>
        /// Immutable, half-open slice bounds for one vertex: its out-edges are mOutEdges from
        /// OutStartIndex up to but excluding OutEndIndex, and its in-edges lie likewise in
        /// mInEdges.
        /// </summary>
        private class VertexRecord
        {
            public readonly int OutStartIndex;
            public readonly int OutEndIndex;
            public readonly int InStartIndex;
            public readonly int InEndIndex;
            public readonly int SelfLoopCount;

            public VertexRecord(int outStartIndex, int outEndIndex, int inStartIndex, int inEndIndex, int selfLoopCount)
            {
                OutStartIndex = outStartIndex;
                OutEndIndex = outEndIndex;
                InStartIndex = inStartIndex;
                InEndIndex = inEndIndex;
                SelfLoopCount = selfLoopCount;
            }

            /// <summary>
            /// Example: OutStartIndex 3 and OutEndIndex 5 give 2 out-edges, at indexes 3 and 4.
            /// </summary>
            public int OutLength
            {
                get { return OutEndIndex - OutStartIndex; }
            }

            public int InLength
            {
                get { return InEndIndex - InStartIndex; }
            }
        }

        #region private state

        /// <summary>
        /// Sets the enumeration order of Vertices; SortVertices reorders it in place, which does
        /// not disturb the records because they are looked up by vertex value, not position.
        /// </summary>
        private readonly TVertex[] mVertices;
        /// <summary>
        /// Every edge appears exactly once here, so its length is EdgeCount; mInEdges holds the
        /// same edges regrouped by target.
        /// </summary>
        private readonly TEdge[] mOutEdges;
        private readonly TEdge[] mInEdges;
        private readonly Dictionary<TVertex, VertexRecord> mVertexRecords;
        private readonly Dictionary<TEdge, bool> mReversedEdges;
        
        /// <summary>
        /// The only constructor is private, so instances are created by FromGraph with all five
        /// structures already consistent; the arrays and dictionaries are kept as passed, not
        /// copied.
        /// </summary>
        private BidirectionalSparseMatrixGraph(
            TVertex[] vertices,
            TEdge[] outEdges,
            TEdge[] inEdges,
            Dictionary<TVertex, VertexRecord> vertexRecords,
            Dictionary<TEdge, bool> reversedEdges)
        {
            mVertices = vertices;
            mOutEdges = outEdges;
            mInEdges = inEdges;
            mVertexRecords = vertexRecords;
            mReversedEdges = reversedEdges;
        }

        /// <summary>
        /// Builds a copy of a directed graph. Each edge keeps the direction visitedGraph gives it
        /// through Source and Target; an edge whose source is its Vertex2 is recorded as reversed.
        /// Out- and in-slices follow the order of visitedGraph.Vertices and visitedGraph.Edges.
        /// </summary>
        public static BidirectionalSparseMatrixGraph<TVertex, TEdge> FromGraph<TGraph>(TGraph visitedGraph)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        {
            int vertexCount = visitedGraph.VertexCount;
            var vertices = new TVertex[vertexCount];
            var vertexIndexes = new Dictionary<TVertex, int>(vertexCount);
            int index = 0;
            foreach (TVertex v in visitedGraph.Vertices)
            {
                vertices[index] = v;
                vertexIndexes.Add(v, index++);
            }

            // First pass counts out- and in-degrees; an endpoint missing from the vertices makes
            // the indexer throw KeyNotFoundException.
            var outDegree = new int[vertexCount];
            var inDegree = new int[vertexCount];
            var loopCounts = new int[vertexCount];
            var reversedEdges = new Dictionary<TEdge, bool>();
            int edgeCount = 0;
            foreach (TEdge e in visitedGraph.Edges)
            {
                TVertex s = visitedGraph.Source(e);
                TVertex t = visitedGraph.Target(e);
                int i = vertexIndexes[s];
                int j = vertexIndexes[t];
                outDegree[i]++;
                inDegree[j]++;
                if (i == j)
                    loopCounts[i]++;
                if (!e.Vertex1.Equals(s))
                    reversedEdges[e] = true;
                edgeCount++;
            }

            // Second pass turns the counts into slices by running sums; the degree arrays then
            // serve as each vertex's insertion cursor.
            var vertexRecords = new Dictionary<TVertex, VertexRecord>(vertexCount);
            int outIndex = 0, inIndex = 0;
            for (int i = 0; i < vertexCount; i++)
            {
                vertexRecords.Add(vertices[i], new VertexRecord(outIndex, outIndex + outDegree[i],
                    inIndex, inIndex + inDegree[i], loopCounts[i]));
                int nextOut = outIndex + outDegree[i];
                int nextIn = inIndex + inDegree[i];
                outDegree[i] = outIndex;
                inDegree[i] = inIndex;
                outIndex = nextOut;
                inIndex = nextIn;
            }

            var outEdges = new TEdge[edgeCount];
            var inEdges = new TEdge[edgeCount];
            foreach (TEdge e in visitedGraph.Edges)
            {
                outEdges[outDegree[vertexIndexes[visitedGraph.Source(e)]]++] = e;
                inEdges[inDegree[vertexIndexes[visitedGraph.Target(e)]]++] = e;
            }

            return new BidirectionalSparseMatrixGraph<TVertex, TEdge>(vertices, outEdges, inEdges,
                vertexRecords, reversedEdges);
        }

        #endregion

        #region IGraph<int, TEdge> Members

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
            get { return true; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.AllowParallelEdges"/>
        /// </summary>
        public bool AllowParallelEdges
        {
            get { return true; }
        }

        #endregion
        #region IVertexListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.VertexCount"/>
        /// </summary>
        public int VertexCount
        {
            get { return mVertices.Length; }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.IsVerticesEmpty"/>
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { return (mVertices.Length == 0); }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.Vertices"/>
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            // Returns the array itself, so a later SortVertices call is visible through a sequence
            // already handed out.
            get { return mVertices; }
        }

        /// <summary>
        /// <see cref="IVertexListGraph{TVertex,TEdge}.ContainsVertex"/>
        /// </summary>
        public bool ContainsVertex(TVertex v)
        {
            return mVertexRecords.ContainsKey(v);
        }

        #endregion
        #region IEdgeListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.EdgeCount"/>
        /// </summary>
        public int EdgeCount
        {
            get { return mOutEdges.Length; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.IsEdgesEmpty"/>
        /// </summary>
        public bool IsEdgesEmpty
        {
            get { return (mOutEdges.Length == 0); }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.Edges"/>
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            // Edges come in out-slice order, grouped by source, and reflect any SortOutEdges call.
            get { return mOutEdges; }
        }

        /// <summary>
        /// <see cref="IEdgeListGraph{TVertex,TEdge}.ContainsEdge"/>
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            // Resolves the edge's direction first, then scans only the source's out-slice linearly
            // with Equals; if either endpoint is not a vertex of the graph the result is false
            // rather than an exception.
            TVertex u = Source(e);
            VertexRecord uRec;
            if (!mVertexRecords.TryGetValue(u, out uRec))
                return false;

            TVertex v = Opposite(e, u);
            VertexRecord vRec;
            if (!mVertexRecords.TryGetValue(v, out vRec))
                return false;

            for (int i = uRec.OutStartIndex; i < uRec.OutEndIndex; i++)
            {
                if (mOutEdges[i].Equals(e))
                    return true;
            }

            return false;
        }

        #endregion
        #region IAdjacencyListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjDegree"/>
        /// </summary>
        public int AdjDegree(TVertex v)
        {
            return OutDegree(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.IsAdjEdgesEmpty"/>
        /// </summary>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return IsOutEdgesEmpty(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return OutEdges(v);
        }

        /// <summary>
        /// <see cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges(TVertex,TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return OutEdges(u, v);
        }

        #endregion
        #region IDirectedAdjacencyListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutDegree"/>
        /// </summary>
        public int OutDegree(TVertex v)
        {
            // Uses the dictionary indexer, so an unknown vertex throws KeyNotFoundException,
            // whereas Degree throws VertexNotFoundException.
            return this.mVertexRecords[v].OutLength;
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.IsOutEdgesEmpty"/>
        /// </summary>
        public bool IsOutEdgesEmpty(TVertex v)
        {
            return this.mVertexRecords[v].OutLength == 0;
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            // Because this is an iterator, the record is fetched when enumeration starts, not when
            // OutEdges is called.
            VertexRecord vr = mVertexRecords[v];
            for (int i = vr.OutStartIndex; i < vr.OutEndIndex; i++)
            {
                yield return mOutEdges[i];
            }
        }

        /// <summary>
        /// <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex,TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            // Filters u's out-slice lazily with a ConnectsEdgePredicate built from u, v and this
            // graph.
            return CollectionUtilities.FindWhere<TEdge>(OutEdges(u), new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
        }

        #endregion
        #region IBidirectionalAdjacencyListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.Degree"/>
        /// </summary>
        public int Degree(TVertex v)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
                throw new VertexNotFoundException(v.ToString());

            // A self-loop occupies both of v's slices, so it adds 2.
            return vr.InLength + vr.OutLength;
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InDegree"/>
        /// </summary>
        public int InDegree(TVertex v)
        {
            return this.mVertexRecords[v].InLength;
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.IsInEdgesEmpty"/>
        /// </summary>
        public bool IsInEdgesEmpty(TVertex v)
        {
            return this.InDegree(v) == 0;
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex)"/>
        /// </summary>
        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            VertexRecord vr = this.mVertexRecords[v];
            for (int i = vr.InStartIndex; i < vr.InEndIndex; i++)
            {
                yield return mInEdges[i];
            }
        }

        /// <summary>
        /// <see cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex,TVertex)"/>
        /// </summary>
        public  IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            // Scans u's in-slice, passing v then u to the predicate, the reverse of the order
            // OutEdges(u, v) uses.
            return CollectionUtilities.FindWhere<TEdge>(InEdges(u), new ConnectsEdgePredicate<TVertex,TEdge>(v, u, this));
        }

        #endregion
        #region ISortableVertexListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="ISortableVertexListGraph{TVertex,TEdge}.SortVertices"/>
        /// </summary>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            // Sorts the shared vertex array in place; records are keyed by vertex, so no index
            // needs updating.
            Array.Sort(mVertices, comp);
            return Vertices; // sorted vertices
        }

        #endregion
        #region ISortableAdjacencyListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="ISortableAdjacencyListGraph{TVertex,TEdge}.SortAdjEdges"/>
        /// </summary>
        public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
        {
            return SortOutEdges(v, comp);
        }

        #endregion
        #region ISortableDirectedAdjacencyListGraph<int, TEdge> Members

        /// <summary>
        /// <see cref="ISortableDirectedAdjacencyListGraph{TVertex,TEdge}.SortOutEdges"/>
        /// </summary>
        public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
                throw new VertexNotFoundException("v");

            // Sorts only this vertex's slice, so other vertices' slices and all record bounds stay
            // valid; Array.Sort is not stable, so edges that compare equal may swap. The returned
            // sequence is lazy and reflects the array as it is when enumerated.
            Array.Sort(mOutEdges, vr.OutStartIndex, vr.OutLength, comp);
            return OutEdges(v); // sorted edges
        }

        #endregion
        #region ISortableBidirectionalAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// <see cref="ISortableBidirectionalAdjacencyListGraph{TVertex,TEdge}.SortInEdges"/>
        /// </summary>
        public IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp)
        {
            VertexRecord vr;
            if (!mVertexRecords.TryGetValue(v, out vr))
                throw new VertexNotFoundException("v");

            // Same as SortOutEdges but over the in-slice in mInEdges; mOutEdges is not touched, so
            // the two arrays keep independent orders.
            Array.Sort(mInEdges, vr.InStartIndex, vr.InLength, comp);
            return InEdges(v); // sorted edges
        }

        #endregion
    }
}
