/*
 * Wraps exactly one inner graph, chosen once by the constructor: a BGraph for directed mode or a
 * UGraph for undirected mode. The readonly mIsDirected flag fixes that choice for the object's
 * lifetime. Nearly every member is a conditional that forwards to whichever inner graph exists, so
 * all vertex and edge state lives there and this class keeps none of its own. Mode-neutral members
 * work in both modes. The U-prefixed members throw HybridGraphException in directed mode, and the
 * Out, In, Degree, ClearEdges, ReverseEdge and reversed AddEdge members throw it in undirected
 * mode, in both cases before touching any state. Single-item add, remove and reverse calls raise
 * events after the inner graph reports success; Clear and the predicate-based removals forward
 * directly and raise none.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// A Hybrid Graph structure.
    /// </summary>
    /// <typeparam name="TVertex">Generic type for a vertex</typeparam>
    /// <typeparam name="TEdge">Generic type for an edge</typeparam>
    /// <remarks>
    /// <para>A <em>Hybrid</em> Graph wraps either a directed or an undirected
    /// graph; which one is decided when the graph is constructed. All vertex 
    /// and edge-list methods and events are public members. </para>
    /// <para>'Undirected' edges are accessed and manipulated via the
    /// undirected methods (UXXX) while 'Directed' Edges are accessed and 
    /// manipulated via the directed methods (OutXXX and InXXX). Calling the
    /// methods of the other kind raises a HybridGraphException.</para>
    /// </remarks>
    public class HGraph<TVertex, TEdge> :
         IMutableGraph<TVertex, TEdge>,
         IMutableVertexListGraph<TVertex, TEdge>,
         IVertexMutableGraph<TVertex, TEdge>,
         ISortableVertexListGraph<TVertex, TEdge>,
         IMutableEdgeListGraph<TVertex, TEdge>,
         IMutableUndirectedAdjacencyListGraph<TVertex, TEdge>,
         ISortableUndirectedAdjacencyListGraph<TVertex, TEdge>,
         IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
         IMutableDirectedAdjacencyListGraph<TVertex, TEdge>,
         IMutableAdjacencyListGraph<TVertex, TEdge>,
         IEdgeMutableGraph<TVertex, TEdge>,
         ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
         ISortableDirectedAdjacencyListGraph<TVertex, TEdge>,
         ISortableAdjacencyListGraph<TVertex, TEdge>,
         IEdgeReversibleGraph<TVertex, TEdge>,
         IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>,
         IUndirectedVertexListGraph<TVertex, TEdge>,
         IUndirectedAdjacencyListGraph<TVertex, TEdge>,
         IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>,
         IBidirectionalVertexListGraph<TVertex, TEdge>,
         IDirectedVertexAndEdgeListGraph<TVertex, TEdge>,
         IDirectedVertexListGraph<TVertex, TEdge>,
         IBidirectionalAdjacencyListGraph<TVertex, TEdge>,
         IDirectedAdjacencyListGraph<TVertex, TEdge>,
         IAdjacencyListGraph<TVertex, TEdge>,
         IVertexAndEdgeListGraph<TVertex, TEdge>,
         IVertexListGraph<TVertex, TEdge>,
         IEdgeListGraph<TVertex, TEdge>,
         IGraph<TVertex, TEdge>
         where TEdge : IEdge<TVertex>
    {
        #region Private members
        // Thrown by the undirected-only U members when the graph was built directed; the text
        // names the graph's state, not the kind of call that was rejected.
        private const string DirectedStateException = "Invalid operation on a directed hybrid graph";
        // Counterpart message, thrown by the directed-only members when the graph was built
        // undirected.
        private const string UndirectedStateException = "Invalid operation on an undirected hybrid graph"; 
        // Non-null only in directed mode, where it holds every vertex and edge. Because it is
        // readonly, the reference cannot be replaced after construction.
        private readonly BGraph<TVertex, TEdge> mDirectedGraph;
        // Non-null only in undirected mode, mirroring mDirectedGraph, so exactly one of the two
        // fields is ever set.
        private readonly UGraph<TVertex, TEdge> mUndirectedGraph;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for a hyprid graph
        /// </summary>
        /// <param name="directed">Are the edges in the graph directed?</param>
        public HGraph(bool directed)
            : this(directed, 0) { }

        /// <summary>
        /// Constructor for a hyprid graph accepting a vertex capacity hint
        /// </summary>
        /// <param name="directed">Are the edges in the graph directed?</param>
        /// <param name="vertexCapacity">Initial vertex capacity for the graph</param>
        public HGraph(bool directed, int vertexCapacity)
        {
            // Assigned first because the branch below reads it. Since the field is readonly, the
            // mode never changes afterwards, and every later dispatch reaches the same inner
            // graph.
            this.mIsDirected = directed;
            if (mIsDirected)
            {
                // The two true arguments and the capacity hint go straight to the inner graph
                // unchanged; the one-argument constructor passes 0 as the hint.
                this.mDirectedGraph = new BGraph<TVertex, TEdge>(true, true, vertexCapacity);
                // Set explicitly to make the one-inner-graph rule visible. Every member below
                // tests mIsDirected before touching either field, and any path that reached the
                // null one would throw NullReferenceException.
                this.mUndirectedGraph = null;
            }
            else
            {
                this.mDirectedGraph = null;
                // Same arguments as the directed branch, so the two modes differ only in which
                // inner type stores the data.
                this.mUndirectedGraph = new UGraph<TVertex, TEdge>(true, true, vertexCapacity);
            }
        }
        #endregion

        #region IGraph members
        // Declared here but assigned only in the constructor. Every dispatching member branches on
        // it, which keeps the choice between mDirectedGraph and mUndirectedGraph consistent with
        // the field that is actually non-null.
        private readonly Boolean mIsDirected;

        /// <summary>
        /// Directed or undirected graph?
        /// </summary>
        public bool IsDirected
        {
            // Callers can test this before using mode-specific members, which avoids
            // HybridGraphException altogether.
            get { return mIsDirected; }
        }

        /// <summary>
        /// Does the graph structure allow self loops?
        /// </summary>
        /// <returns>Always returns <strong>true</strong></returns>
        public bool AllowSelfLoops
        {
            // A fixed answer from this wrapper that does not depend on the mode; the inner graph
            // is not asked.
            get { return true; }
        }

        /// <summary>
        /// Does the graph structure allow parallel edges?
        /// </summary>
        /// <returns>Always returns <strong>true</strong></returns>
        public bool AllowParallelEdges
        {
            // Also hard-coded rather than queried from the inner graph, so the two answers are the
            // same in both modes.
            get { return true; }
        }

        /// <summary>
        /// Return the <code>source</code> of a given edge
        /// </summary>
        /// <param name="e">Edge to find</param>
        public TVertex Source(TEdge e)
        {
            // Unlike the U, Out and In members, Source and Target work in both modes; the test
            // only picks which inner graph answers.
            if (!mIsDirected)
                return mUndirectedGraph.Source(e);
            else
                return mDirectedGraph.Source(e);
        }

        /// <summary>
        /// Return the <code>target</code> of a given edge
        /// </summary>
        /// <param name="e">Edge to find</param>
        public TVertex Target(TEdge e)
        {
            // Mirrors Source: no HybridGraphException is possible here, and the branch only
            // selects the inner graph.
            if (!mIsDirected)
                return mUndirectedGraph.Target(e);
            else
                return mDirectedGraph.Target(e);
        }

        /// <summary>
        /// Return the vertex at the other end of the given edge
        /// </summary>
        /// <param name="e">Edge</param>
        /// <param name="v">Vertex at one end of the edge</param>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            // Needs no mode test because it never touches mDirectedGraph or mUndirectedGraph; the
            // static helper receives only e and v, so the result is the same in both modes.
            return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
        }
        #endregion

        #region IMutableGraph Members

        #region Clear members
        /// <summary>
        /// Clear the contents of the graph.
        /// </summary>
        public virtual void Clear()
        {
            // Forwards straight to the inner graph. No VertexRemoved or EdgeRemoved events are
            // raised, so subscribers that track the contents learn nothing about the items that
            // went away.
            if (mIsDirected)
                mDirectedGraph.Clear();
            else
                mUndirectedGraph.Clear();
        }
        #endregion
        #endregion

        #region IMutableVertexListGraph Members

        #region AddVertex members
        /// <summary>
        /// Raised when a vertex has been added to the graph
        /// </summary>
        public event VertexAction<TVertex> VertexAdded;

        /// <summary>
        /// Notifies the graph that the given vertex has been added
        /// </summary>
        protected virtual void OnVertexAdded(TVertex v)
        {
            // Copies the delegate to a local so that a handler removed between the null test and
            // the call cannot leave a null to invoke.
            VertexAction<TVertex> tmpEvent = VertexAdded;
            // With no subscribers the delegate is null, and raising the event does nothing.
            if (tmpEvent != null)
                tmpEvent(v);
        }

        /// <summary>
        /// Add a single vertex to the graph
        /// </summary>
        /// <param name="v">Vertex to add</param>
        /// <returns><code>True</code> if the operation succeeds, 
        /// otherwise <code>false</code></returns>
        public virtual bool AddVertex(TVertex v)
        {
            // The inner graph alone decides success; this wrapper adds no checks of its own, so a
            // duplicate or null vertex gets whatever result the inner AddVertex returns.
            bool added =  mIsDirected ? 
                mDirectedGraph.AddVertex(v) : 
                mUndirectedGraph.AddVertex(v);
            // Fires only after the inner graph reports success, so handlers run once the vertex is
            // stored. A refused add raises nothing.
            if (added) OnVertexAdded(v);
            return added;
        }

        /// <summary>
        /// Add many vertices to the graph
        /// </summary>
        /// <param name="vertices">Colleciton of vertices to add</param>
        /// <returns>Number of vertices added</returns>
        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            // Counts successes only. Example: passing {a, b, c} when the inner graph refuses b
            // returns 2 and raises VertexAdded twice.
            int count = 0;
            // Calls the virtual AddVertex for each item, so overrides and events apply to every
            // element. A null sequence makes foreach throw NullReferenceException, and items added
            // before any exception stay added because nothing is rolled back.
            foreach (TVertex v in vertices)
                if (AddVertex(v))
                    count++;
            return count;
        }
        #endregion

        #region RemoveVertex members
        /// <summary>
        /// Raised when a vertex has been removed from the graph
        /// </summary>
        public event VertexAction<TVertex> VertexRemoved;

        /// <summary>
        /// Notifies the graph that the given vertex has been removed
        /// </summary>
        protected virtual void OnVertexRemoved(TVertex v)
        {
            // Same local-copy pattern as OnVertexAdded, guarding against a handler being removed
            // between the test and the call.
            VertexAction<TVertex> tmpEvent = VertexRemoved;
            if (tmpEvent != null)
                tmpEvent(v);
        }

        /// <summary>
        /// Remove a single vertex (and incident edges) from the graph
        /// </summary>
        /// <param name="v">Vertex to remove</param>
        /// <returns><code>True</code> if the operation succeeds, otherwise
        /// otherwise <code>false</code></returns>
        public virtual bool RemoveVertex(TVertex v)
        {
            // Whatever edges the inner RemoveVertex takes away with the vertex, this wrapper
            // raises only VertexRemoved for v and never EdgeRemoved for those edges.
            bool removed =  mIsDirected ? 
                mDirectedGraph.RemoveVertex(v) : 
                mUndirectedGraph.RemoveVertex(v);
            // Raised only when the inner graph reports a removal, and only after it has already
            // changed.
            if (removed) OnVertexRemoved(v);
            return removed;
        }

        /// <summary>
        /// Remove many vertices (and incident edges) from the graph
        /// </summary>
        /// <param name="vertices">Colleciton of vertices to remove</param>
        /// <returns>Number of vertices removed</returns>
        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            // Same counting rule as AddVertices. Example: removing {a, b} when only a is removed
            // returns 1 and raises VertexRemoved once.
            int count = 0;
            // Routed through the virtual RemoveVertex, so every success raises VertexRemoved and
            // any override runs for each item.
            foreach (TVertex v in vertices)
                if (RemoveVertex(v))
                    count++;
            return count;
        }
        #endregion
        #endregion

        #region IMutableEdgeListGraph Members

        #region AddEdge members
        /// <summary>
        /// Raised when an edge has been added to the graph
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeAdded;

        /// <summary>
        /// Notifies the graph that the given edge has been added
        /// </summary>
        protected virtual void OnEdgeAdded(TEdge e)
        {
            // Same local-copy pattern as the vertex events.
            EdgeAction<TVertex, TEdge> tmpEvent = EdgeAdded;
            if (tmpEvent != null)
                tmpEvent(e);
        }

        /// <summary>
        /// Adds the given edge to the graph.  The <code>Source</code> and
        /// <code>Target</code> vertices are added if not already present in
        /// the graph.
        /// </summary>
        /// <param name="e">Edge to add</param>
        public virtual bool AddEdge(TEdge e)
        {
            // Whatever endpoint vertices the inner AddEdge creates, this wrapper raises only
            // EdgeAdded for e and no VertexAdded for those vertices. The call is allowed in both
            // modes.
            bool added =  mIsDirected ? 
                mDirectedGraph.AddEdge(e) : 
                mUndirectedGraph.AddEdge(e);
            // Fires only on success. The reversed AddEdge overload further down is the other path
            // that raises EdgeAdded.
            if (added) OnEdgeAdded(e);
            return added;
        }

        /// <summary>
        /// Adds multiple edges to the graph.  The <code>Source</code> and
        /// <code>Target</code> vertices
        /// are added if not already present in the graph.
        /// </summary>
        /// <param name="edges">Edges to add</param>
        /// <returns>The number edges added</returns>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            // Counts edges for which AddEdge reports success. Example: five edges with one refused
            // returns 4 and raises EdgeAdded four times.
            int count = 0;
            // Always goes through the virtual single-argument AddEdge, never the reversed
            // overload, so it also works in undirected mode.
            foreach (TEdge e in edges)
                if (AddEdge(e))
                    count++;
            return count;
        }
        #endregion

        #region RemoveEdge members
        /// <summary>
        /// Raised when an edge has been removed from the graph
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeRemoved;

        /// <summary>
        /// Notifies the graph that the given edge has been removed
        /// </summary>
        protected virtual void OnEdgeRemoved(TEdge e)
        {
            // Same local-copy pattern as OnEdgeAdded.
            EdgeAction<TVertex, TEdge> tmpEvent = EdgeRemoved;
            if (tmpEvent != null)
                tmpEvent(e);
        }

        /// <summary>
        /// Removes the given edge from the graph, but does <strong>not</strong>
        /// remove the incident vertices
        /// </summary>
        /// <param name="e">Edge to remove</param>
        public virtual bool RemoveEdge(TEdge e)
        {
            // Allowed in both modes; the event below depends only on the inner graph's boolean
            // result.
            bool removed =  mIsDirected ? 
                mDirectedGraph.RemoveEdge(e) : 
                mUndirectedGraph.RemoveEdge(e);
            // Raised only for a reported removal, after the inner graph has already changed.
            if (removed) OnEdgeRemoved(e);
            return removed;
        }

        /// <summary>
        /// Remove multiple edges from the graph
        /// </summary>
        /// <param name="edges">edges removed</param>
        /// <returns>The number of edges removed</returns>
        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            // Returns how many RemoveEdge calls reported success, and each success also raises one
            // EdgeRemoved. A null sequence makes foreach throw NullReferenceException.
            int count = 0;
            foreach (TEdge e in edges)
                if (RemoveEdge(e))
                    count++;
            return count;
        }
        #endregion
        #endregion

        #region IVertexListGraph members
        /// <summary>
        /// The (possibly filtered) number of vertices
        /// </summary>
        public int VertexCount
        {
            get { 
                // Read from the inner graph on every access; this wrapper caches no count, so the
                // value always matches the inner graph.
                return mIsDirected ? 
                    mDirectedGraph.VertexCount : 
                    mUndirectedGraph.VertexCount; }
        }

        /// <summary>
        /// <code>True</code> if there are  <strong>no</strong>
        /// (possibly filtered) vertices in the graph
        /// </summary>
        public bool IsVerticesEmpty
        {
            get {
                // Forwarded rather than derived from VertexCount here, so the inner graph's own
                // rule decides the answer.
                return mIsDirected ? 
                    mDirectedGraph.IsVerticesEmpty : 
                    mUndirectedGraph.IsVerticesEmpty; }
        }

        /// <summary>
        /// A (possibly empty) collection of (possibly filtered) vertices
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                // No copy is made in this wrapper; whether the returned sequence is live or a
                // snapshot is up to the inner graph.
                return
                    mIsDirected ?
                    mDirectedGraph.Vertices :
                    mUndirectedGraph.Vertices;
            }
        }

        /// <summary>
        /// True if and only if the given vertex belongs to the graph,
        /// and is not filtered from view.
        /// </summary>
        /// <param name="v">Vertex</param>
        public bool ContainsVertex(TVertex v)
        {
            // A mode-neutral membership test that never throws HybridGraphException.
            return mIsDirected ?
                mDirectedGraph.ContainsVertex(v) :
                mUndirectedGraph.ContainsVertex(v);
        }

        /// <summary>
        /// Removes all vertices <em>(and their out-edges)</em> that
        /// satisfy the vertex predicate.
        /// </summary>
        /// <param name="pred">Vertex predicate</param>
        /// <returns>The number of vertices removed</returns>
        public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
        {
            // Bypasses RemoveVertex and goes straight to the inner graph, so no VertexRemoved
            // events fire for the vertices the predicate selects; only the count comes back.
            return mIsDirected ?
                mDirectedGraph.RemoveVertexIf(pred) :
                mUndirectedGraph.RemoveVertexIf(pred);
        }
        #endregion

        #region ISortableVertexListGraph Members

        /// <summary>
        /// Return a (possibly empty) sequence of ordered vertices
        /// </summary>
        /// <remarks>This does not sort the vertices themselves!</remarks>
        /// <param name="comp">a non-null IComparer over TVertex</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">comp is null</exception>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            // comp is not checked here, so any ArgumentNullException for a null comparer comes
            // from the inner SortVertices.
            return mIsDirected ?
                mDirectedGraph.SortVertices(comp) :
                mUndirectedGraph.SortVertices(comp);
        }

        #endregion

        #region IEdgeListGraph members
        /// <summary>
        /// The (possibly filtered) number of edges
        /// </summary>
        public int EdgeCount
        {
            get { 
                // Like VertexCount, nothing is cached here; each read asks the inner graph.
                return mIsDirected ?
                    mDirectedGraph.EdgeCount :
                    mUndirectedGraph.EdgeCount; }
        }

        /// <summary>
        /// <code>True</code> if there are  <strong>no</strong>
        /// (possibly filtered) edges in the graph
        /// </summary>
        public bool IsEdgesEmpty
        {
            get {
                // Forwarded rather than computed as EdgeCount == 0 in this class.
                return mIsDirected ?
                    mDirectedGraph.IsEdgesEmpty :
                    mUndirectedGraph.IsEdgesEmpty; }
        }

        /// <summary>
        /// A (possibly empty) collection of (possibly filtered) edges
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get {
                // Same rule as Vertices: the inner sequence is returned as is, with no copy made
                // here.
                return mIsDirected ?
                    mDirectedGraph.Edges :
                    mUndirectedGraph.Edges; }
        }

        /// <summary>
        /// True if and only if the given edge belongs to the graph,
        /// and is not filtered from view.
        /// </summary>
        /// <param name="e">Edge</param>
        public bool ContainsEdge(TEdge e)
        {
            // Mode-neutral membership test, answered entirely by the inner graph.
            return mIsDirected ?
                mDirectedGraph.ContainsEdge(e) :
                mUndirectedGraph.ContainsEdge(e);
        }

        /// <summary>
        /// Removes all edges from the graph that satisfy the edge predicate.
        /// </summary>
        /// <param name="pred">Edge predicate</param>
        /// <returns>The number of edges removed</returns>
        public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
        {
            // The removal happens inside the inner graph, so EdgeRemoved is not raised for the
            // removed edges, just as RemoveVertexIf raises no VertexRemoved.
            return mIsDirected ?
                mDirectedGraph.RemoveEdgeIf(pred) :
                mUndirectedGraph.RemoveEdgeIf(pred);
        }
        #endregion

        #region IAdjacencyListGraph members

        /// <summary>
        /// A (possibly filtered) count of the number of adjacent edges
        /// to the given vertex.
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this method will either return a count for
        /// 1) undirected edges only, or
        /// 2) directed (out- and in- incidence-) edges only
        /// </summary>
        /// <param name="v">Vertex</param>
        public int AdjDegree(TVertex v)
        {
            // One of the mode-neutral adjacency queries. Code that must work on either kind of
            // HGraph should use the Adj members, because the U, Out and In families each throw in
            // one of the modes.
            return mIsDirected ?
                mDirectedGraph.AdjDegree(v) :
                mUndirectedGraph.AdjDegree(v);
        }

        /// <summary>
        /// True if and only if there are <strong>no</strong> (possibly
        /// filtered) edges adjacent to the given vertex.
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this method will either take into consideration 
        /// 1) undirected edges only
        /// 2) directed (out and in incidence) edges only
        /// </summary>
        /// <param name="v">Vertex</param>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            // Answered by the inner graph rather than computed as AdjDegree(v) == 0 here.
            return mIsDirected ?
                mDirectedGraph.IsAdjEdgesEmpty(v) :
                mUndirectedGraph.IsAdjEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of edges adjacent to the
        /// given vertex.  Only edges that are valid after filtering is applied
        /// are returned.
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this returns
        /// 1) undirected edges, or
        /// 2) directed (out- and in- incidence-) edges
        /// </summary>
        /// <param name="v">Vertex</param>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            // In directed mode the inner BGraph decides how in-edges and out-edges are combined;
            // this method adds no merging of its own.
            return mIsDirected ?
                mDirectedGraph.AdjEdges(v) :
                mUndirectedGraph.AdjEdges(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of edges between <code>u</code>
        /// and <code>v</code>.  Only edges that are valid after filtering
        /// are returned.
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this returns
        /// 1) undirected edges, or
        /// 2) directed (out- and in- incidence-) edges
        /// </summary>
        /// <remarks>
        /// NB. For an undirected graph, the order of the vertices does not
        /// matter, e.g. u = a, v = b and u = b, v = a gives the same 
        /// resulting set of  edges.
        /// Directed graphs however do take the vertex ordering into consideration,
        /// i.e. for a directed graph the edge between <code>a</code> and 
        /// <code>b</code> will only be returned if u equals <code>a</code> and
        /// v equals <code>b</code>.
        /// </remarks>
        /// <param name="u">A vertex</param>
        /// <param name="v">A 'ReferenceEquals'-another vertex, but not necessarily
        /// <code>u</code> itself</param>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            // u and v are passed on in the order given, so in either mode the inner graph alone
            // decides which pairs match.
            return mIsDirected ?
                mDirectedGraph.AdjEdges(u, v) :
                mUndirectedGraph.AdjEdges(u, v);
        }
        #endregion

        #region IMutableAdjacencyListGraph members
        /// <summary>
        /// Clears all adjacent edges for the given vertex
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this method will
        /// 1) clear undirected edges.  OR
        /// 2) clear directed (out- and in- incidence-) edges
        /// </summary>    
        /// <param name="v"></param>
        public void ClearAdjEdges(TVertex v)
        {
            // Works in both modes but raises no EdgeRemoved events, because this wrapper never
            // learns which edges were cleared.
            if (mIsDirected)
                mDirectedGraph.ClearAdjEdges(v);
            else
                mUndirectedGraph.ClearAdjEdges(v);
        }

        /// <summary>
        /// Removes all adjacent edges satisfying the edge predicate to the given
        /// vertex
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this method will
        /// 1) clear undirected edges.  OR
        /// 2) clear directed (out- and in- incidence-) edges
        /// </summary>
        /// <param name="v">Vertex incident to the edges to be removed</param>
        /// <param name="pred">Edge predicate for determining candidate edges to remove</param>
        public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            // Returns the inner count unchanged; like the other predicate removals, it raises no
            // EdgeRemoved events.
            return mIsDirected ?
                mDirectedGraph.RemoveAdjEdgeIf(v, pred) :
                mUndirectedGraph.RemoveAdjEdgeIf(v, pred);
        }
        #endregion

        #region ISortableAdjacencyListGraph members

        /// <summary>
        /// Return a (possibly empty) sequence of ordered adjacent edges
        /// to the given vertex
        /// 
        /// Depending on whether the graph is the Hybrid graph type,
        /// this method will
        /// 1) sort undirected edges.  OR
        /// 2) sort directed (out- and in- incidence-) edges
        /// </summary>
        /// <remarks>This does not sort the edge themselves!</remarks>
        /// <param name="v">Vertex incident to edges to be put in order</param>
        /// <param name="comp">a non-null IComparer over <code>TEdge</code></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">comp is null</exception>
        public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
        {
            // comp is not checked here, so an ArgumentNullException for a null comparer would come
            // from the inner call.
            return mIsDirected ?
                mDirectedGraph.SortAdjEdges(v, comp) :
                mUndirectedGraph.SortAdjEdges(v, comp);
        }
        #endregion

        #region IUndirectedAdjacencyListGraph members

        /// <summary>
        /// A (possibly filtered) count of the number of undirected edges
        /// incident to the given vertex
        /// </summary>
        /// <remarks>
        /// An <strong>undirected</strong> edge between a vertex <code>a</code>
        /// and vertex <code>b</code> constitutes an incidence to both
        /// <code>a</code> and <code>b</code>.
        /// </remarks>
        /// <param name="v">A vertex</param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public int UDegree(TVertex v)
        {
            // This guard must run before any access to mUndirectedGraph, which is null in directed
            // mode; without it the HybridGraphException would become a NullReferenceException.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            // Reached only in undirected mode, where mUndirectedGraph is guaranteed non-null.
            return mUndirectedGraph.UDegree(v);
        }

        /// <summary>
        /// True if and only if there are <strong>no</strong> (filtered)
        /// undirected edges attached to the vertex.
        /// </summary>
        /// <param name="v">A vertex</param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public bool IsUEdgesEmpty(TVertex v)
        {
            // Same directed-mode guard as UDegree, placed ahead of the inner call.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.IsUEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>undirected</strong> 
        /// edges incident to the given vertex. Only edges that are valid 
        /// after filtering is applied are returned.
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            // Rejects directed graphs before mUndirectedGraph is used.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.UEdges(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>undirected</strong>
        /// edges between <code>u</code> and <code>v</code>.  Only edges that 
        /// are valid after filtering are returned.
        /// </summary>
        /// <remarks>
        /// NB. The order of the vertices does not matter, e.g. u = a, v = b
        /// and u = b, v = a gives the same resulting set of  edges.
        /// </remarks>
        /// <param name="u">A vertex</param>
        /// <param name="v">A 'ReferenceEquals'-another vertex, but not necessarily
        /// <code>u</code> itself</param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            // Same guard; u and v then reach the inner graph in the order given.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.UEdges(u, v);
        }
        #endregion

        #region IMutableUndirectedAdjacencyListGraph members
        /// <summary>
        /// Removes all <strong>undirected</strong> edges attached to the 
        /// given vertex.
        /// </summary>
        /// <param name="v"></param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public void ClearUEdges(TVertex v)
        {
            // Guard first, so a directed graph is left untouched when this throws.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            // No EdgeRemoved events are raised for the cleared edges.
            mUndirectedGraph.ClearUEdges(v);
        }

        /// <summary>
        /// Removes all <strong>undirected</strong> edges attached to the
        /// given vertex that satisfy the predicate
        /// </summary>
        /// <param name="v">Vertex incident to candidate edges for removal</param>
        /// <param name="pred">Edge predicate for determining edges to be removed</param>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            // Same directed-mode guard as the other U members.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            // Returns the inner graph's count of removed edges unchanged, with no EdgeRemoved
            // events.
            return mUndirectedGraph.RemoveUEdgeIf(v, pred);
        }
        #endregion

        #region ISortableUndirectedAdjacencyListGraph Members
        /// <summary>
        /// Return a (possibly empty) sequence of ordered <strong>undirected</strong>
        /// edges incident to the <strong>undirected</strong> vertex given
        /// </summary>
        /// <remarks>This does <strong>not</strong> sort the edges themselves!</remarks>
        /// <param name="v">Vertex incident to the (undirected) edges to be sorted</param>
        /// <param name="comp">a non-null IComparer over TEdge</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">comp is null</exception>
        /// <exception cref="HybridGraphException">graph is directed</exception>
        public IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp)
        {
            // The mode check comes before any comparer validation in the inner graph.
            if (mIsDirected)
                throw new HybridGraphException(DirectedStateException);
            // Because the guard runs first, a null comp on a directed graph produces
            // HybridGraphException rather than ArgumentNullException.
            return mUndirectedGraph.SortUEdges(v, comp);
        }
        #endregion

        #region IDirectedAdjacencyListGraph members

        /// <summary>
        /// A (filtered) count of outgoing <strong>directed</strong>
        /// edges incident to the given vertex.  A saelf-loop edge is counted
        /// as an out and in edge.
        /// </summary>
        /// <param name="v">A vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public int OutDegree(TVertex v)
        {
            // Mirror of the undirected guards: mDirectedGraph is null in undirected mode, so this
            // check has to come first.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutDegree(v);
        }

        /// <summary>
        /// True if and only if there are <strong>no</strong> (filtered)
        /// <strong>out-going</strong> edges incident on the graph.
        /// </summary>
        /// <remarks>
        /// A <strong>self-loop</strong>
        /// edge is considered <strong>both</strong> <strong>out</strong> and 
        /// <strong>in</strong> edge incidences.
        /// </remarks>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public bool IsOutEdgesEmpty(TVertex v)
        {
            // Same undirected-mode guard as OutDegree.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.IsOutEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>out-going</strong>
        /// edges from the <strong>source</strong> vertex.  Only edges that are
        /// valid after filtering is applied are returned.
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            // Rejects undirected graphs before the null mDirectedGraph is reached.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutEdges(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>out-going</strong>
        /// edges flowing from the <strong>source</strong> vertex
        /// to the <strong>target</strong> vertex.  Only edges that are valid 
        /// after filtering is applied are returned.
        /// </summary>
        /// <param name="u">Source vertex</param>
        /// <param name="v">'ReferenceEquals'-another (target) vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            // Same guard; u is taken as the source and v as the target, passed on in that order.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutEdges(u, v);
        }
        #endregion

        #region IBidirectionalAdjacencyListGraph members

        /// <summary>
        /// A (possibly filtered) count of the number of <strong>directed</strong>
        /// edges incident to the given vertex.
        /// </summary>
        /// <remarks>
        /// A <strong>self-loop</strong> edge is counted as <strong>two</strong>
        /// incidences, one for each of the out-going and in-coming parts of the
        /// edge.
        /// </remarks>
        /// <param name="v">A vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public int Degree(TVertex v)
        {
            // Degree is available only in directed mode here; AdjDegree is the call that works in
            // both modes.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.Degree(v);
        }

        #endregion

        #region IMutableDirectedAdjacencyListGraph members
        /// <summary>
        /// Adds the given edge to the graph.  The <code>Source</code> and
        /// <code>Target</code> vertices are added if not already present in
        /// the graph.  
        /// </summary>
        /// <param name="e">Edge to add</param>
        /// <param name="reversed">If true, the edge is added by
        /// swapping the source and target vertices (useful for reverse edge lookup.
        /// If false,
        /// <code>(e.Source, e.Target)</code> would be added.
        /// </param>
        public virtual bool AddEdge(TEdge e, bool reversed)
        {
            // Checked before the inner call, so an undirected graph never reaches the null
            // mDirectedGraph. This is unlike the single-argument AddEdge, which works in both
            // modes.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            // The reversed flag is passed straight through to the inner graph.
            bool added =  mDirectedGraph.AddEdge(e, reversed);
            // Handlers receive the same e whether or not reversed was true; the event itself does
            // not say which way the edge was added.
            if (added) OnEdgeAdded(e);
            return added;
        }

        /// <summary>
        /// Removes all <strong>out-going</strong> edges from the given vertex.
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public void ClearOutEdges(TVertex v)
        {
            // Undirected-mode guard, ahead of any inner call.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            // No EdgeRemoved events are raised for the cleared out-edges.
            mDirectedGraph.ClearOutEdges(v);
        }

        /// <summary>
        /// Removes all <strong>out-going</strong> edges from the given
        /// vertex that satisfy the predicate
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <param name="pred">Edge predicate used to determine 
        /// whether a particular edge will be removed</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            // Guard first; the inner count is then returned unchanged, with no EdgeRemoved events.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.RemoveOutEdgeIf(v, pred);
        }
        #endregion

        #region ISortableDirectedAdjacencyListGraph members
        /// <summary>
        /// Return a (possibly empty) sequence of edges attached to the
        /// out-going end of the given vertex
        /// </summary>
        /// <remarks>This does not sort the edge themselves!</remarks>
        /// <param name="comp">a non-null IComparer over <code>TEdge</code></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">comp is null</exception>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
        {
            // As with SortUEdges, the mode check precedes the inner graph's comparer validation,
            // so a null comp on an undirected graph throws HybridGraphException.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.SortOutEdges(v, comp);
        }
        #endregion

        #region IIncidenceGraph members

        /// <summary>
        /// A (possibly filtered) count of incident edges at the given vertex.
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public int InDegree(TVertex v)
        {
            // Same undirected-mode guard as OutDegree.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InDegree(v);
        }

        /// <summary>
        /// True if there are <strong>no</strong> (possibly filtered) incident
        /// edges at the given 'target' vertex.
        /// </summary>
        /// <remarks>
        /// A <strong>self-loop</strong>
        /// edge is considered <strong>both</strong> <strong>out</strong> and 
        /// <strong>in</strong> edge incidences.
        /// </remarks>
        /// <param name="v"></param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public bool IsInEdgesEmpty(TVertex v)
        {
            // Guard before mDirectedGraph is read.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.IsInEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>incident</strong>
        /// edges attached to the <strong>target</strong> vertex.  Only edges that are valid after
        /// filtering is applied are returned.
        /// </summary>
        /// <remarks> A <strong>self-loop</strong>
        /// edge is considered <strong>both</strong> <strong>out</strong> and 
        /// <strong>in</strong> edge incidences.</remarks>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            // Rejects undirected graphs before the inner call.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InEdges(v);
        }

        /// <summary>
        /// Returns a (possibly empty) collection of <strong>incident</strong>
        /// edges flowing from the <code>u</code>
        /// to the <code>v</code> (target) vertex.  Only edges that are valid 
        /// after filtering is applied are returned.
        /// </summary>
        /// <param name="u">First vertex</param>
        /// <param name="v">'ReferenceEquals'-another (target) vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            // Same guard; u and v are passed on in the order given.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InEdges(u, v);
        }
        #endregion

        #region IMutableBidirectionalAdjacencyListGraph members
        /// <summary>
        /// Removes all <strong>incident</strong> edges from the given 
        /// (directed) vertex
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public void ClearEdges(TVertex v)
        {
            // Directed-only even though the name does not say so; undirected callers need
            // ClearUEdges or ClearAdjEdges instead.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            // No EdgeRemoved events are raised for the cleared edges.
            mDirectedGraph.ClearEdges(v);
        }

        /// <summary>
        /// Removes all <strong>in-coming</strong>
        /// edges to the given vertex.
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public void ClearInEdges(TVertex v)
        {
            // Same undirected-mode guard as the other directed members.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            // Raises no EdgeRemoved events for the cleared in-edges.
            mDirectedGraph.ClearInEdges(v);
        }

        /// <summary>
        /// Removes all <strong>incoming</strong> (directed) edges to the given 
        /// vertex that satisfy the predicate
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <param name="pred">Edge predicate used to determine 
        /// whether a particular edge will be removed</param>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            // Guard first; the inner graph's count is returned unchanged, with no events.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.RemoveInEdgeIf(v, pred);
        }
        #endregion

        #region ISortableBidirectionalAdjacencyListGraph members
        /// <summary>
        /// Return a (possibly empty) collection of <strong>in-coming</strong>
        /// edges flowing to the 
        /// given vertex in sorted order
        /// </summary>
        /// <remarks>The vertex is <strong>not</strong> sorted!</remarks>
        /// <param name="v">Vertex</param>
        /// <param name="comp">A non-null IComparer over <code>TEdge</code></param>
        /// <exception cref="ArgumentNullException">comp is null</exception>
        /// <exception cref="HybridGraphException">graph is not directed</exception>
        public IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp)
        {
            // The mode check runs before the inner graph examines comp, so an undirected graph
            // always yields HybridGraphException.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.SortInEdges(v, comp);
        }
        #endregion

        #region IEdgeReversibleGraph members − Swapping edges for search and traversals
        /// <summary>
        /// Reverses the direction of an edge
        /// </summary>
        /// <param name="e">Edge to reverse</param>
        /// <exception cref="HybridGraphException">If graph is not directed.</exception>
        public virtual void ReverseEdge(TEdge e)
        {
            // Guard before touching mDirectedGraph, which is null in undirected mode.
            if (!mIsDirected)
                throw new HybridGraphException(UndirectedStateException);
            // The inner call returns nothing, so this wrapper has no success flag to test.
            mDirectedGraph.ReverseEdge(e);
            // Since there is no result to check, EdgeReversed fires after every call that gets
            // past the guard and the inner call without an exception, and only after the inner
            // graph has changed.
            OnEdgeReversed(e);
        }

        /// <summary>
        /// Raised when an edge has been reversed
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeReversed;

        /// <summary>
        /// Notifies the graph that the given edge has been reversed
        /// </summary>
        protected virtual void OnEdgeReversed(TEdge e)
        {
            // Same local-copy pattern as the other event raisers, guarding against a handler being
            // removed between the test and the call.
            EdgeAction<TVertex, TEdge> tmpEvent = EdgeReversed;
            if (tmpEvent != null)
                tmpEvent(e);
        }
        #endregion
    }
}
