/*
 * Stores a graph as two lists, one of vertices and one of edges, with no adjacency index, so
 * lookups such as ContainsVertex scan a whole list. Additions go through the virtual AddVertex and
 * AddEdge, which append and then raise VertexAdded or EdgeAdded. The bulk methods loop over those
 * single-item methods, so overrides and events apply to every item. Edges carry their endpoints in
 * Vertex1 and Vertex2, and AddEdge here does not check that those endpoints are in the vertex
 * list. Sorting reorders the backing lists in place, which changes the order every later
 * enumeration sees.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    /// <summary>
    /// Represents the vertices and the edges of a graph as a list.
    /// </summary>
    /// <typeparam name="TVertex"></typeparam>
    /// <typeparam name="TEdge"></typeparam>
    public partial class VertexAndEdgeListGraph<TVertex, TEdge> 
        : IMutableGraph<TVertex, TEdge>
        , IObservableGraph<TVertex, TEdge>
        , IVertexObservableGraph<TVertex, TEdge>
        , IVertexMutableGraph<TVertex, TEdge>
        , IEdgeObservableGraph<TVertex, TEdge>
        , IEdgeMutableGraph<TVertex, TEdge>
        , ISortableVertexListGraph<TVertex, TEdge>
        , ISortableEdgeListGraph<TVertex, TEdge>
        , IVertexAndEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Fixed at construction and only reported through IsDirected; Source and Target read an
        /// edge the same way either way.
        /// </summary>
        private readonly bool mIsDirected;

        /// <summary>
        /// Keeps insertion order until SortVertices reorders it, and keeps duplicates because
        /// AddVertex does no lookup.
        /// </summary>
        private readonly List<TVertex> mAllVertices;
        /// <summary>
        /// Self loops and parallel edges are stored exactly as given, which is why both Allow
        /// properties report true.
        /// </summary>
        private readonly List<TEdge> mAllEdges;

        /// <summary>
        /// Defaults to an undirected graph
        /// </summary>
        public VertexAndEdgeListGraph()
            : this(false, 0, 0)
        {
        }

        /// <summary>
        /// Construct a graph that is either directed/undirected
        /// </summary>
        /// <param name="directed"></param>
        public VertexAndEdgeListGraph(bool directed)
            : this(directed, 0, 0)
        {
        }

        /// <summary>
        /// Contruct a graph that is either directed/undirected, and with 
        /// a specified initial vertex and edge capacities
        /// </summary>
        /// <param name="vertexCapacity"></param>
        /// <param name="edgeCapacity"></param>
        public VertexAndEdgeListGraph(bool directed, int vertexCapacity, int edgeCapacity)
        {
            mIsDirected = directed;
            // Capacities only presize the lists: zero is valid and the lists grow as needed, while
            // a negative value makes List throw ArgumentOutOfRangeException.
            mAllVertices = new List<TVertex>(vertexCapacity);
            mAllEdges = new List<TEdge>(edgeCapacity);
        }

        #region IGraph Implementation

        public bool IsDirected
        {
            get { return mIsDirected; }
        }

        public bool AllowSelfLoops
        {
            get { return true; }
        }

        public bool AllowParallelEdges
        {
            get { return true; }
        }

        #region TopologicalRelationship

        /// <summary>
        /// Returns the edge's first stored end even when the graph is undirected, so Source and
        /// Target mean first and second end rather than direction.
        /// </summary>
        public TVertex Source(TEdge e)
        {
            return e.Vertex1;
        }

        public TVertex Target(TEdge e)
        {
            return e.Vertex2;
        }

        public TVertex Opposite(TEdge e, TVertex v)
        {
            // If v equals Vertex1 the result is Vertex2; any other v, including one that is not on
            // the edge, yields Vertex1.
            if (!e.Vertex1.Equals(v))
                return e.Vertex1;
            else
                return e.Vertex2;
        }

        #endregion //TopologicalRelationship

        #endregion //IGraph Implementation

        #region IVertexListGraph Implementation

        public int VertexCount
        {
            get { return this.mAllVertices.Count; }
        }

        public bool IsVerticesEmpty
        {
            get { return this.mAllVertices.Count == 0; }
        }

        public IEnumerable<TVertex> Vertices
        {
            // Hands out the live list, not a copy, so later changes show through, and adding or
            // removing while a caller enumerates makes the enumerator throw
            // InvalidOperationException.
            get { return mAllVertices; }
        }

        public bool ContainsVertex(TVertex v)
        {
            // Linear scan using the default equality comparer of TVertex, so the cost grows with
            // VertexCount.
            return this.mAllVertices.Contains(v);
        }

        #endregion //IVertexListGraph Implementation

        #region IEdgeListGraph Implementation

        public int EdgeCount
        {
            get { return this.mAllEdges.Count; }
        }

        public bool IsEdgesEmpty
        {
            get { return this.mAllEdges.Count == 0; }
        }

        public IEnumerable<TEdge> Edges
        {
            get { return mAllEdges; }
        }

        public bool ContainsEdge(TEdge e)
        {
            return this.mAllEdges.Contains(e);
        }

        #endregion //IEdgeListGraph Implementation


        #region IVertexMutableGraph Implementation

        public virtual bool AddVertex(TVertex v)
        {
            // Appends without looking for an existing entry and reports true in every case, so
            // AddVertices counts every item it is given.
            this.mAllVertices.Add(v);
            // Raised after the append, so handlers already see the new vertex in Vertices.
            this.OnVertexAdded(v);
            return true;
        }

        /// <summary>
        /// Adds multiple vertices to the graph.
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns>
        /// The Number of vertices added to the graph.
        /// </returns>
        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            int added = 0;
            foreach (TVertex v in vertices)
            {
                // Calls the virtual AddVertex so that a derived class's rules and the VertexAdded
                // event apply to each item in turn.
                if (this.AddVertex(v))
                    added++;
            }
            return added;
        }

        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            int removed = 0;
            foreach (TVertex v in vertices)
            {
                // Only vertices that RemoveVertex reports as removed are counted; an absent vertex
                // adds nothing to the total.
                if (this.RemoveVertex(v))
                    removed++;
            }
            return removed;
        }

        #endregion //IVertexMutableGraph Implementation

        #region IEdgeMutableGraph Implementation

        public virtual bool AddEdge(TEdge e)
        {
            this.mAllEdges.Add(e);
            this.OnEdgeAdded(e);
            return true;
        }

        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int added = 0;
            foreach (TEdge e in edges)
            {
                if (this.AddEdge(e))
                    added++;
            }
            return added;
        }

        public virtual bool RemoveEdge(TEdge e)
        {
            // List.Remove drops only the first equal entry, so when two parallel copies of an edge
            // are stored, one of them stays.
            bool removedEdge = mAllEdges.Remove(e);
            if (removedEdge)
                this.OnEdgeRemoved(e);
            return removedEdge;
        }

        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int removed = 0;
            foreach (TEdge e in edges)
            {
                if (this.RemoveEdge(e))
                    removed++;
            }
            return removed;
        }

        #endregion //IEdgeMutableGraph Implementation

        public virtual void Clear()
        {
            this.mAllVertices.Clear();
            this.mAllEdges.Clear();
        }


        #region ISortableEdgeListGraph Implementation

        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            // Sorts the backing list in place and returns the same live view, so the new order
            // persists for all later readers.
            NgList.Sort<TVertex>(mAllVertices, comp);
            return Vertices;
        }

        public IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp)
        {
            NgList.Sort<TEdge>(mAllEdges, comp);
            return Edges;
        }

        #endregion

        #region IContainerObservable

        public event VertexAction<TVertex> VertexAdded;

        protected virtual void OnVertexAdded(TVertex v)
        {
            // Copying the delegate before the null test means a handler removed between the test
            // and the call cannot cause a call on null.
            VertexAction<TVertex> h = VertexAdded;
            if (h != null) h(v);
        }

        public event VertexAction<TVertex> VertexRemoved;

        protected virtual void OnVertexRemoved(TVertex v)
        {
            VertexAction<TVertex> h = VertexRemoved;
            if (h != null) h(v);
        }

        public event EdgeAction<TVertex, TEdge> EdgeAdded;

        protected virtual void OnEdgeAdded(TEdge e)
        {
            EdgeAction<TVertex, TEdge> h = EdgeAdded;
            if (h != null) h(e);
        }

        public event EdgeAction<TVertex, TEdge> EdgeRemoved;

        protected virtual void OnEdgeRemoved(TEdge e)
        {
            EdgeAction<TVertex, TEdge> h = EdgeRemoved;
            if (h != null) h(e);
        }

        #endregion // IContainerObservable

    }//VertexAndEdgeListGraph

}//Representations
