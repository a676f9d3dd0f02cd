/*
 * Stores a graph as two flat lists, one of vertices and one of edges, with no adjacency index, so
 * ContainsVertex and ContainsEdge scan a list using Equals. Adding an item stores it first and
 * then raises VertexAdded or EdgeAdded. The bulk add and remove methods loop over the single-item
 * virtual methods, so a subclass that overrides AddVertex, AddEdge or RemoveEdge also changes the
 * bulk versions. Sorting reorders the stored lists in place, and Vertices and Edges hand back
 * those same lists, so callers see the new order.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations {
    public partial class VertexAndEdgeListGraph<TVertex, TEdge>:
        IMutableGraph<TVertex, TEdge>,
        ISortableVertexListGraph<TVertex, TEdge>,
        ISortableEdgeListGraph<TVertex, TEdge>,
        IVertexAndEdgeListGraph<TVertex, TEdge>
        where TEdge:IEdge<TVertex> {
        /// <summary>
        /// Fixed at construction and only reported through IsDirected; Source, Target and Opposite
        /// treat every edge the same way whatever its value.
        /// </summary>
        private readonly bool mIsDirected;
        private readonly List<TVertex> mAllVertices;
        private readonly List<TEdge> mAllEdges;
        public VertexAndEdgeListGraph():this(false, 0, 0) {
        }
        public VertexAndEdgeListGraph(bool directed): this(directed, 0, 0) {
        }
        public VertexAndEdgeListGraph(bool directed, int vertexCapacity, int edgeCapacity) {
            mIsDirected = directed;
            // The capacities only presize the lists; the value 0 passed by the shorter
            // constructors lets them grow on demand.
            mAllVertices = new List<TVertex>(vertexCapacity);
            mAllEdges = new List<TEdge>(edgeCapacity);
        }
        #region global traits
        public bool IsDirected {
            get {
                return mIsDirected;
            }
        }
        /// <summary>
        /// Always true: nothing here rejects an edge whose two ends are equal, nor a second edge
        /// between the same pair.
        /// </summary>
        public bool AllowSelfLoops {
            get {
                return true;
            }
        }
        public bool AllowParallelEdges {
            get {
                return true;
            }
        }
        #endregion
        #region Incidence graph
        public TVertex Source(TEdge e) {
            return e.Vertex1;
        }
        public TVertex Target(TEdge e) {
            return e.Vertex2;
        }
        /// <summary>
        /// Compares v to Vertex1 with Equals, so a v equal to Vertex1 gives Vertex2 and anything
        /// else gives Vertex1. A vertex not on the edge therefore also yields Vertex1, and a
        /// self-loop yields the same vertex back. If TVertex is a reference type, a null Vertex1
        /// throws here.
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v) {
            return (e.Vertex1.Equals(v)) ? e.Vertex2 : e.Vertex1;
        }
        #endregion
        #region Vertex List Graph
        public int VertexCount {
            get {
                return mAllVertices.Count;
            }
        }
        public bool IsVerticesEmpty {
            get {
                return (mAllVertices.Count == 0);
            }
        }
        /// <summary>
        /// Returns the live list, not a copy; adding, removing or sorting while a caller enumerates
        /// it makes the List enumerator throw.
        /// </summary>
        public IEnumerable<TVertex> Vertices {
            get {
                return mAllVertices;
            }
        }
        public bool ContainsVertex(TVertex v) {
            return mAllVertices.Contains(v);
        }
        #endregion
        #region Edge List Graph
        public int EdgeCount {
            get {
                return mAllEdges.Count;
            }
        }
        public bool IsEdgesEmpty {
            get {
                return (mAllEdges.Count == 0);
            }
        }
        public IEnumerable<TEdge> Edges {
            get {
                return mAllEdges;
            }
        }
        public bool ContainsEdge(TEdge e) {
            return mAllEdges.Contains(e);
        }
        #endregion
        #region Vertex Mutable Graph
        public event VertexAction<TVertex> VertexAdded;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler unsubscribing on
        /// another thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnVertexAdded(TVertex v) {
            VertexAction<TVertex> d = VertexAdded;
            if (d != null)
                d(v);
        }
        /// <summary>
        /// Appends without a duplicate check, so the same vertex can be stored twice. Always
        /// returns true, which makes AddVertices count every item unless a subclass returns false.
        /// </summary>
        public virtual bool AddVertex(TVertex v) {
            mAllVertices.Add(v);
            OnVertexAdded(v);
            return true;
        }
        public int AddVertices(IEnumerable<TVertex> vertices) {
            int count = 0;
            foreach (TVertex v in vertices) {
                if (AddVertex(v))
                    count++;
            }
            return count;
        }
        public event VertexAction<TVertex> VertexRemoved;
        protected virtual void OnVertexRemoved(TVertex v) {
            VertexAction<TVertex> d = VertexRemoved;
            if (d != null)
                d(v);
        }
        /// <summary>
        /// Counts only the items for which RemoveVertex returns true.
        /// </summary>
        public int RemoveVertices(IEnumerable<TVertex> vertices) {
            int count = 0;
            foreach (TVertex v in vertices) {
                if (RemoveVertex(v))
                    count++;
            }
            return count;
        }
        #endregion
        #region Edge Mutable Graph
        public event EdgeAction<TVertex, TEdge> EdgeAdded;
        protected virtual void OnEdgeAdded(TEdge e) {
            EdgeAction<TVertex, TEdge> d = EdgeAdded;
            if (d != null)
                d(e);
        }
        public virtual bool AddEdge(TEdge e) {
            mAllEdges.Add(e);
            OnEdgeAdded(e);
            return true;
        }
        public int AddEdges(IEnumerable<TEdge> edges) {
            int count = 0;
            foreach (TEdge e in edges) {
                if (AddEdge(e))
                    count++;
            }
            return count;
        }
        public event EdgeAction<TVertex, TEdge> EdgeRemoved;
        protected virtual void OnEdgeRemoved(TEdge e) {
            EdgeAction<TVertex, TEdge> d = EdgeRemoved;
            if (d != null)
                d(e);
        }
        /// <summary>
        /// List.Remove takes out only the first equal edge, so a parallel duplicate stays in the
        /// list. The result is false when no equal edge is stored.
        /// </summary>
        public virtual bool RemoveEdge(TEdge e) {
            bool test = mAllEdges.Remove(e);
            if (test)
                OnEdgeRemoved(e);
            return test;
        }
        public int RemoveEdges(IEnumerable<TEdge> edges) {
            int count = 0;
            foreach (TEdge e in edges) {
                if (RemoveEdge(e))
                    count++;
            }
            return count;
        }
        #endregion
        #region Mutable Graph
        /// <summary>
        /// Empties both lists directly and raises no removal events for the items it drops.
        /// </summary>
        public virtual void Clear() {
            mAllVertices.Clear();
            mAllEdges.Clear();
        }
        #endregion
        #region Sortable Vertex List Graph
        /// <summary>
        /// List.Sort is not stable, so vertices the comparer treats as equal may swap order; the
        /// returned sequence is the same live list.
        /// </summary>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp) {
            mAllVertices.Sort(comp);
            return Vertices;
        }
        #endregion Sortable Vertex List Graph
        #region Sortable Edge List Graph
        public IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp) {
            mAllEdges.Sort(comp);
            return Edges;
        }
        #endregion Sortable Edge List Graph
    }
}
