/*
 * Stores a directed graph as a dictionary from each vertex to a record that holds its out-edge and
 * in-edge lists, and chains those records into a circular list behind a sentinel header to keep
 * vertex order. Every edge sits in exactly one record's out-list and one record's in-list. A set
 * of reversed edges decides which endpoint counts as the source, so reversing an edge moves it
 * between lists without touching the edge object. Adding or removing an edge updates both lists,
 * the edge count, the reversal set and the per-vertex self-loop count together, and removing a
 * vertex first strips its edges through the same edge-removal path. Bulk, predicate and clear
 * operations are built on these single-item methods. Each addition, removal or non-self-loop
 * reversal raises its event only after the structure has been updated.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Predicates;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
	/// <summary>
	/// A BGraph is a directed graph with support for edge reversals. It does not attempt to make a distinction
	/// between in-edges and out-edges. They are all treated as "adjacent edges", and "out" iterators include
	/// reversed edges. It behaves like a directed graph for all practical purposes.
	/// </summary>
	/// <typeparam name="TVertex">The vertex type</typeparam>
	/// <typeparam name="TEdge">The edge type</typeparam>
	public class BGraph<TVertex, TEdge> :
		IReversibleEdgeListGraph<TVertex, TEdge>,
		IVertexMutableGraph<TVertex, TEdge>,
		IEdgeMutableGraph<TVertex, TEdge>,
		ISortableAdjacencyListGraph<TVertex, TEdge>,
		IEdgeReversibleGraph<TVertex, TEdge>,
		IMutableGraph<TVertex, TEdge>,
		IMutableVertexListGraph<TVertex, TEdge>,
		IMutableEdgeListGraph<TVertex, TEdge>,
		IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
		IMutableDirectedAdjacencyListGraph<TVertex, TEdge>,
		IMutableAdjacencyListGraph<TVertex, TEdge>,
		IObservableGraph<TVertex, TEdge>,
		IVertexObservableGraph<TVertex, TEdge>,
		IEdgeObservableGraph<TVertex, TEdge>,
		ISortableVertexListGraph<TVertex, TEdge>,
		ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
		ISortableDirectedAdjacencyListGraph<TVertex, TEdge>,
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
		#region Private state

		/// <summary>
		/// Fixed at construction. When false, AddEdge throws SelfLoopsNotAllowedException instead
		/// of storing an edge whose source and target are equal.
		/// </summary>
		private readonly bool mAllowSelfLoops;
		/// <summary>
		/// Fixed at construction. When false, AddEdge and ReverseEdge throw
		/// ParallelEdgeNotAllowedException if an edge already runs the same way between the two
		/// vertices.
		/// </summary>
		private readonly bool mAllowParallelEdges;
		/// <summary>
		/// Kept by AddEdge and RemoveEdge only. It always equals the total length of all out-lists,
		/// because each edge is stored in exactly one out-list.
		/// </summary>
		private int mEdgeCount;
		/// <summary>
		/// Sentinel of the circular vertex-order list: its Next is the first vertex and its Prev is
		/// the last, and it points to itself when the graph is empty. It holds no vertex and no
		/// edge lists.
		/// </summary>
		private readonly VertexRecord mHeaderRecord;
		/// <summary>
		/// Maps each vertex to its record, which gives O(1) lookup of edge lists. Every key here is
		/// also linked into the header chain, so the dictionary count equals the length of the
		/// chain.
		/// </summary>
		private readonly Dictionary<TVertex, VertexRecord> mVertexRecords;
		/// <summary>
		/// Used as a set: any key present is an edge stored as Vertex2 to Vertex1, and the bool
		/// value is never read. Lookups depend on TEdge's equality and hash code.
		/// </summary>
		private readonly Dictionary<TEdge, bool> mReversedEdges;

		#endregion

		/// <summary>
		/// When adding edges and vertices to the graph, you can optionally skip consistency checks. This
		/// results in faster graph construction times. Use when you are absolutely certain that the input
		/// will not meet certain error conditions. For example, if you can guarantee that no edges will
		/// connect vertices that aren't already (or being added) in the graph, then you can set this flag
		/// to true when constructing the entire graph. When this flag is true, the graph will not perform
		/// consistency checks when edges are being added, and addition will be much faster.
		/// </summary>
		public bool SkipEdgeChecks { get; set; }

		#region Constructors

		/// <summary>
		/// Construct a multigraph
		/// </summary>
		public BGraph()
			: this(true, true, 0)
		{
		}

		/// <summary>
		/// Construct a graph, optionally allowing selfloops or parallel edges
		/// </summary>
		/// <param name="allowSelfLoops">True to permit edges from v back to v, false to prohibit</param>
		/// <param name="allowParallelEdges">True to permit duplicate edges, false to prohibit</param>
		public BGraph(bool allowSelfLoops, bool allowParallelEdges)
			: this(allowSelfLoops, allowParallelEdges, 0)
		{
		}

		/// <summary>
		/// Construct a graph, optionally allowing selfloops or parallel edges
		/// </summary>
		/// <param name="allowSelfLoops">True to permit edges from v back to v, false to prohibit</param>
		/// <param name="allowParallelEdges">True to permit duplicate edges, false to prohibit</param>
		/// <param name="vertexCapacity">Initial capacity of the vertex list</param>
		public BGraph(bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
		{
			// The parameterless constructor passes true for both flags, so it builds a multigraph
			// that also accepts self-loops.
			mAllowSelfLoops = allowSelfLoops;
			mAllowParallelEdges = allowParallelEdges;
			// vertexCapacity only presizes the dictionary. A negative value makes the Dictionary
			// constructor throw.
			mVertexRecords = new Dictionary<TVertex, VertexRecord>(vertexCapacity);
			// The header record built by the parameterless VertexRecord constructor starts linked
			// to itself, which is the empty-list state.
			mHeaderRecord = new VertexRecord();
			mEdgeCount = 0;
			mReversedEdges = new Dictionary<TEdge, bool>();
			// Checks are on by default, so duplicate and parallel detection runs unless a caller
			// turns it off.
			SkipEdgeChecks = false;
		}

		#endregion

		#region Concepts.IGraph Properties


		/// <summary>
		/// Returns true if this graph is directed
		/// </summary>
		/// <value>True if this graph is directed; false otherwise</value>
		public bool IsDirected
		{
			// The graph is always directed. Reversal changes which endpoint is the source, but
			// never removes the direction.
			get { return true; }
		}

		/// <summary>
		/// Returns true if this graph allows the addition of edges from v to v
		/// </summary>
		/// <value>True if this graph allows edges from v to v</value>
		public bool AllowSelfLoops
		{
			get { return mAllowSelfLoops; }
		}

		/// <summary>
		/// Returns true if this graph allows multiple edges from u to v
		/// </summary>
		/// <value>True if this graph allows duplicate edges</value>
		public bool AllowParallelEdges
		{
			get { return mAllowParallelEdges; }
		}

		#endregion

		#region Concepts.IEdge interpretations

		/// <summary>
		/// Returns the source vertex of this edge as a function of edge reversal.
		/// Each edge remembers which vertex it was adjacent from in the graph.
		/// It asserts that u connects to v. That is the edge Source(e) and
		/// Target(e). This feature of the graph is related to the concept of
		/// graph isomorphism, but is distinct from it. An edge is said to be
		/// reversed when some of its internal properties are swapped. The
		/// vertices that it connects are swapped. This can be done without
		/// any data structure changes. This function returns the vertex that
		/// the edge is stored under, notionally the u in (u, v), because the
		/// data graph connects u to v and. Therefore, the u in (u,v) may not
		/// be the first vertex of an edge (u, v).
		/// </summary>
		/// <param name="e">The edge</param>
		/// <returns>The source vertex of the edge</returns>
		public TVertex Source(TEdge e)
		{
			// Picks the stored source from the reversal set. For an edge with Vertex1 a and
			// Vertex2 b, the source is a until ReverseEdge flags the edge, and then it is b.
			return mReversedEdges.ContainsKey(e) ? e.Vertex2 : e.Vertex1;
		}

		/// <summary>
		/// Returns the target vertex of this edge as a function of edge reversal.
		/// Each edge remembers which vertex it was adjacent to in the graph.
		/// It asserts that u connects to v. That is the edge Source(e) and
		/// Target(e). This feature of the graph is related to the concept of
		/// graph isomorphism, but is distinct from it. An edge is said to be
		/// reversed when some of its internal properties are swapped. The
		/// vertices that it connects are swapped. This can be done without
		/// any data structure changes. This function returns the vertex that
		/// the edge points to, notionally the v in (u, v),
		/// because the data graph connects u to v. Therefore, the v in (u,v)
		/// may not be the second vertex of an edge (u, v).
		/// </summary>
		/// <param name="e">The edge</param>
		/// <returns>The target vertex of the edge</returns>
		public TVertex Target(TEdge e)
		{
			// Mirrors Source: an unflagged edge (a, b) has target b, and after reversal its target
			// is a.
			return mReversedEdges.ContainsKey(e) ? e.Vertex1 : e.Vertex2;
		}

		/// <summary>
		/// Returns the other vertex the edge is adjacent to. This works
		/// regardless of whether the edge was reversed or not.
		/// </summary>
		/// <param name="e">The edge</param>
		/// <param name="v">The known vertex on the edge</param>
		/// <returns>The other vertex on the edge</returns>
		public TVertex Opposite(TEdge e, TVertex v)
		{
			// Looks only at Vertex1. If v is not Vertex1 the result is Vertex1, even when v is not
			// on the edge at all. For a self-loop, either branch returns v.
			return e.Vertex1.Equals(v) ? e.Vertex2 : e.Vertex1;
		}

		#endregion

		#region Concepts.IVertexListGraph members

		/// <summary>
		/// Returns the number of vertices in the graph
		/// </summary>
		public int VertexCount
		{
			// Counts dictionary entries, which matches the number of records linked into the
			// header chain.
			get { return mVertexRecords.Count; }
		}

		/// <summary>
		/// Returns true if there are no vertices in this graph
		/// </summary>
		public bool IsVerticesEmpty
		{
			get { return mVertexRecords.Count == 0; }
		}

		/// <summary>
		/// Returns an IEnumerable that will iterate over all vertices in the
		/// graph. Iteration is guaranteed to be in insertion order.
		/// </summary>
		public IEnumerable<TVertex> Vertices
		{
			get
			{
				// Starts at the sentinel and stops when the next record is the sentinel again. An
				// empty graph therefore yields nothing, and the header's default vertex is never
				// yielded.
				VertexRecord vr = mHeaderRecord;
				while(!ReferenceEquals(vr.Next, mHeaderRecord))
				{
					// Advancing before the yield skips the sentinel and returns records in chain
					// order: insertion order, or the order set by SortVertices.
					vr = vr.Next;
					yield return vr.Vertex;
				}
			}
		}

		/// <summary>
		/// Returns true if this graph contains the vertex v
		/// </summary>
		/// <param name="v">The vertex to test</param>
		/// <returns>True if v is in the vertex list</returns>
		public bool ContainsVertex(TVertex v)
		{
			// Dictionary lookup, so membership depends on TVertex's Equals and GetHashCode.
			return mVertexRecords.ContainsKey(v);
		}

		#endregion

		#region Concepts.IEdgeListGraph members

		/// <summary>
		/// Returns the number of edges in the graph
		/// </summary>
		public int EdgeCount
		{
			// Reads the maintained counter instead of walking the lists.
			get { return mEdgeCount; }
		}

		/// <summary>
		/// Returns true if there are no edges in the graph
		/// </summary>
		public bool IsEdgesEmpty
		{
			get { return mEdgeCount == 0; }
		}

		/// <summary>
		/// Returns an IEnumerable that will iterate over all edges in the graph
		/// Edges are enumerated in vertex order - each vertex in vertex list order, followed
		/// by each edge out of that vertex in insertion order.
		/// </summary>
		/// <returns>An IEnumerator on the edges in this graph</returns>
		public IEnumerable<TEdge> Edges
		{
			get
			{
				// Each edge is yielded exactly once, from the out-list of the record it is stored
				// under. A reversed edge therefore shows up under its current source.
				VertexRecord vr = mHeaderRecord;
				while(!ReferenceEquals(vr.Next, mHeaderRecord))
				{
					vr = vr.Next;
					List<TEdge> edges = vr.OutEdges;
					// The count is read once before the loop. The loop indexes the record's live
					// list directly, with no copy taken.
					for(int n = edges.Count, i = 0; i < n; ++i)
						yield return edges[i];
				}
			}
		}

		/// <summary>
		/// Returns true if e is an edge in the graph.
		/// </summary>
		/// <param name="e">The edge being sought</param>
		/// <returns>True if e is in the graph</returns>
		public bool ContainsEdge(TEdge e)
		{
			// Resolves the stored source through the reversal set, so both reversed and unreversed
			// edges are looked up under the record that holds them in its out-list.
			TVertex u = this.Source(e);
			VertexRecord vrs;
			if(!mVertexRecords.TryGetValue(u, out vrs))
				return false;

			// For a self-loop this gives u again, so the in-list of the same record is searched.
			TVertex v = this.Opposite(e, u);
			VertexRecord vrt;
			if(!mVertexRecords.TryGetValue(v, out vrt))
				return false;

			// this might be a tad faster than a strictly out- or in-edge based search
			bool hasEdge = vrs.OutEdges.Count < vrt.InEdges.Count ? 
				vrs.OutEdges.Contains(e) : vrt.InEdges.Contains(e);
			// A stored edge is in both lists, so scanning the shorter one is enough. For example,
			// with 3 out-edges at u and 40 in-edges at v, only 3 items are compared.
			return hasEdge;
		}

		#endregion

		#region IAdjacencyListGraph members

		/// <summary>
		/// Returns the number of edges out or in from v. Synonym for OutDegree(v) in a 
		/// directed graph. Included for compatibility only. Not a member of any concept.
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <returns>The number of adjacent edges</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public int AdjDegree(TVertex v)
		{
			// A forwarder. The out-list already includes reversed edges now stored under v, so no
			// separate adjacency count is kept.
			return OutDegree(v);
		}

		/// <summary>
		/// Returns true if there are no adjacent edges to v. Synonym for IsOutEdgesEmpty(v) in a 
		/// directed graph. Included for compatibility only. Not a member of any concept.
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <returns>True if there are no adjacent edges</returns>
		public bool IsAdjEdgesEmpty(TVertex v)
		{
			// Throws VertexNotFoundException for an unknown vertex, through OutDegree.
			return IsOutEdgesEmpty(v);
		}

		/// <summary>
		/// Returns an IEnumerable over all edges with u as a source, or where u
		/// is the target of v. Same as OutEdges(u) in a directed graph. Included for
		/// compatibility only. Not a member of any concept.
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <returns>An IEnumerable on all edges with u as an endpoint</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public IEnumerable<TEdge> AdjEdges(TVertex v)
		{
			// Returns the same live out-list that OutEdges returns.
			return OutEdges(v);
		}

		/// <summary>
		/// Returns an IEnumerable containing zero or more edges from u to v. Same as 
		/// OutEdges(u, v). Included for compatibility only. Not a member of any concept.
		/// </summary>
		/// <param name="u">One endpoint</param>
		/// <param name="v">The other endpoint</param>
		/// <returns>An IEnumerable on the edges from u to v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
		{
			// Same filtering as OutEdges(u, v), including its exception for an unknown u.
			return OutEdges(u, v);
		}

		#endregion

		#region Concepts.IDirectedAdjacencyList members

		/// <summary>
		/// Returns the number of edges out of v. Same as AdjDegree(v) in an undirected
		/// graph
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <returns>The number of edges out of v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public int OutDegree(TVertex v)
		{
			// Throws for an unknown vertex instead of returning 0, so a missing vertex cannot be
			// confused with a vertex that has no edges.
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// Counts every edge stored as leaving v, which includes edges reversed into this
			// direction.
			return vr.OutEdges.Count;
		}

		/// <summary>
		/// Returns true if there are no edges out of v
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <returns>True if there are no out edges at v</returns>
		public bool IsOutEdgesEmpty(TVertex v)
		{
			// Throws for an unknown vertex, because it goes through OutDegree.
			return OutDegree(v) == 0;
		}

		/// <summary>
		/// Returns an IEnumerable over the edges where u is the source
		/// </summary>
		/// <param name="v">The vertex being sought</param>
		/// <returns>An IEnumerable over all edges with v as the source</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public IEnumerable<TEdge> OutEdges(TVertex v)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// Returns the record's own list rather than a copy. It reflects later additions,
			// removals and SortOutEdges orderings, and changes made while it is being enumerated
			// affect that enumeration.
			return vr.OutEdges;
		}

		/// <summary>
		/// Returns an IEnumerable containing zero or more edges from u to v
		/// </summary>
		/// <param name="u">From</param>
		/// <param name="v">To</param>
		/// <returns>An IEnumerable over all edges from u to v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
		{
			// Narrows u's out-list with a ConnectsEdgePredicate built from u, v and this graph, so
			// the vertex check and the exception come from OutEdges(u).
			return OutEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
		}

		#endregion

		#region IBidirectionalAdjacencyListGraph members: additions

		/// <summary>
		/// Returns the total number of edges out of and into v
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <returns>The number of incidence edges to v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public int Degree(TVertex v)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// A self-loop sits in both of v's lists and so counts twice. For example, one
			// self-loop plus one edge to another vertex gives out 2, in 1 and degree 3.
			return vr.InEdges.Count + vr.OutEdges.Count;
		}

		#endregion

		#region IBidirectionalAdjacencyList members

		/// <summary>
		/// Returns the number of edges into v
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <returns>The number of edges into v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public int InDegree(TVertex v)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// Counts edges whose current target is v, including reversed edges that were moved
			// into this list.
			return vr.InEdges.Count;
		}

		/// <summary>
		/// Returns true if there are no edges into v
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <returns>True if there are no edges into v</returns>
		public bool IsInEdgesEmpty(TVertex v)
		{
			// Throws for an unknown vertex, because it goes through InDegree.
			return InDegree(v) == 0;
		}

		/// <summary>
		/// Returns an IEnumerable over the edges into v. Same as AdjEdges(v) in an 
		/// undirected graph.
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <returns>An IEnumerable over the edges into v</returns>
		/// <exception cref="VertexNotFoundException">Thrown if v is not a vertex in the graph</exception>
		public IEnumerable<TEdge> InEdges(TVertex v)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// Returns the live in-list itself, so sorting or edge changes show through any
			// enumeration still in use.
			return vr.InEdges;
		}

		/// <summary>
		/// Returns an IEnumerable containing zero or more edges from v into u
		/// </summary>
		/// <param name="u">To</param>
		/// <param name="v">From</param>
		/// <returns>An IEnumerable over all edges from v into u</returns>
		/// <exception cref="VertexNotFoundException">Thrown if u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
		{
			// The predicate takes its endpoints in from-to order, so v and u are swapped here to
			// match edges that run from v into u.
			return InEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(v, u, this));
		}

		#endregion


		#region IVertexMutableGraph members

		/// <summary>
		/// Adds a vertex to the graph. If v is already in the graph, returns false. Inserted
		/// vertices are kept in chronological order. If v is null, the additional behavior
		/// of the add call is unpredictable.
		/// </summary>
		/// <param name="v">The vertex to add</param>
		/// <returns>True if the insertion was successful, false if v is already in the graph</returns>
		public virtual bool AddVertex(TVertex v)
		{
			// Stays false when v is already present. In that case nothing changes and no event is
			// raised.
			bool result = false;

			if(!mVertexRecords.ContainsKey(v))
			{
				VertexRecord vr = new VertexRecord(v);
				// The record goes into the dictionary before it is linked. Both steps finish
				// before the event, so handlers see a consistent graph.
				mVertexRecords.Add(v, vr);

				// Appends before the sentinel, at the tail. Starting empty (H to H), adding A
				// gives H, A, H, and then adding B sets B.Prev to A and A.Next to B, giving H, A,
				// B, H.
				vr.Next = mHeaderRecord;
				vr.Prev = mHeaderRecord.Prev;
				mHeaderRecord.Prev.Next = vr;
				mHeaderRecord.Prev = vr;

				OnVertexAdded(v);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Add multiple vertices to the graph. Actual insertion behavior is undefined if null
		/// is contained in the vertices enumeration.
		/// </summary>
		/// <param name="vertices">The vertices to be inserted</param>
		/// <returns>The number of vertices actually inserted</returns>
		public int AddVertices(IEnumerable<TVertex> vertices)
		{
			int n = 0;

			// Only successful insertions are counted. A vertex repeated in the input, or one
			// already in the graph, adds nothing to n.
			foreach(TVertex v in vertices)
				if(this.AddVertex(v))
					++n;

			return n;
		}

		/// <summary>
		/// Removes a vertex from the graph. If v is not in the graph, returns false. All
		/// edges entering or leaving v are also removed from the graph. If v is null, 
		/// the additional behavior of the remove call is unpredictable. 
		/// </summary>
		/// <param name="v">The vertex to remove</param>
		/// <returns>True if the removal was successful; false if v was not in the graph</returns>
		public virtual bool RemoveVertex(TVertex v)
		{
			bool result = false;

			VertexRecord vr;
			// An unknown vertex leaves the graph unchanged and raises no event.
			if(this.mVertexRecords.TryGetValue(v, out vr))
			{
				// Edges are removed while v is still in the dictionary, because RemoveEdge looks
				// up both endpoints. Out-edges go first, and a self-loop removed there is already
				// gone from the in-list, so it is not removed twice.
				ClearOutEdges(v);
				ClearInEdges(v);

				// Unlinks the record from the chain. Its neighbours now point past it, and the
				// sentinel keeps the start and end cases free of special handling.
				vr.Prev.Next = vr.Next;
				vr.Next.Prev = vr.Prev;

				this.mVertexRecords.Remove(v);
				result = true;

				// Raised last, after all of v's edges have raised their own EdgeRemoved events and
				// v has left both the dictionary and the chain.
				OnVertexRemoved(v);
			}

			return result;
		}

		/// <summary>
		/// Removes all vertices in the vertex collection. None may be null.
		/// </summary>
		/// <param name="vertices">The vertices to remove</param>
		/// <returns>The number of vertices actually removed</returns>
		public int RemoveVertices(IEnumerable<TVertex> vertices)
		{
			int n = 0;

			// Counts only vertices that were actually present. Missing or repeated entries are
			// skipped silently.
			foreach(TVertex v in vertices)
				if(RemoveVertex(v))
					++n;

			return n;
		}

		#endregion

		#region IEdgeMutableGraph members

		/// <summary>
		/// Add an edge to this graph. If the edge is already in the graph, or the graph 
		/// does not allow parallel edges and this edge would have introduced one, or if 
		/// this edge is a self loop and this graph is too restrictive, return false. 
		/// If the endpoings of this edge do not exist or e is null, unpredictable behavior 
		/// occurs
		/// </summary>
		/// <param name="e">The edge to insert</param>
		/// <returns>True if the insertion succeeded; false if not</returns>
		public virtual bool AddEdge(TEdge e)
		{
			// Adds the edge in its natural Vertex1-to-Vertex2 direction. A duplicate returns
			// false, a missing endpoint throws VertexNotFoundException, and a forbidden parallel
			// edge or self-loop throws instead of returning false.
			return AddEdge(e, false);
		}

		/// <summary>
		/// Add multiple edges to the graph. If conditions to be checked for an edge cause
		/// that edge not to be added, that edge is not added and the operation continues. Actual
		/// insertion behavior is undefined if the collection contains null or references
		/// nonexistant vertices.
		/// </summary>
		/// <param name="edges">The edges to insert</param>
		/// <returns>The number of edges actually inserted</returns>
		public int AddEdges(IEnumerable<TEdge> edges)
		{
			int n = 0;

			// An exception from AddEdge ends the loop. Edges added before it stay in the graph.
			foreach(TEdge e in edges)
				if(AddEdge(e))
					++n;

			return n;
		}

		/// <summary>
		/// Remove an edge from the graph. Returns false if edge was not in the graph or
		/// e is null.
		/// </summary>
		/// <param name="e">The edge to be removed</param>
		/// <returns>True if the edge was removed; false if it was not in the graph</returns>
		public virtual bool RemoveEdge(TEdge e)
		{
			bool result = false;
			// Looks up the record that stores e in its out-list, which may be Vertex2's if the
			// edge is reversed.
			TVertex u = Source(e);
			VertexRecord vr;

			if(this.mVertexRecords.TryGetValue(u, out vr))
			{
				TVertex v = this.Opposite(e, u);
				VertexRecord vrt;
				if(this.mVertexRecords.TryGetValue(v, out vrt))
				{
					// Removal from the source's out-list decides the result. An edge that is
					// absent there, with both endpoints present, changes nothing and returns
					// false.
					result = vr.OutEdges.Remove(e);
					if(result)
					{
						vrt.InEdges.Remove(e);
						// Drops the reversal flag so that re-adding the same edge later starts
						// unreversed rather than inheriting the old direction.
						mReversedEdges.Remove(e);
						// Mirrors the increment in AddEdge, so each vertex's self-loop count stays
						// equal to the number of self-loops in its out-list.
						if(GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
							--(vr.SelfLoopCount);
						--this.mEdgeCount;
						// Raised only after both lists, the flag and the counters are updated.
						OnEdgeRemoved(e);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Remove multiple edges from the graph. If conditions to be checked for an edge cause
		/// that edge not to be removed, that edge is not removed and the operation continues. Actual
		/// insertion behavior is undefined if the collection contains null or references
		/// nonexistant vertices.
		/// </summary>
		/// <param name="edges">The edges to remove</param>
		/// <returns>The number of edges actually removed</returns>
		public int RemoveEdges(IEnumerable<TEdge> edges)
		{
			int n = 0;

			// Edges that are not in the graph are skipped and not counted.
			foreach(TEdge e in edges)
				if(RemoveEdge(e))
					++n;

			return n;
		}

		#endregion

		#region IMutableGraph members

		/// <summary>
		/// Removes all vertices and edges from this graph, leaving it empty.
		/// </summary>
		public virtual void Clear()
		{
			// Drops every record at once, and with them every edge list. No VertexRemoved or
			// EdgeRemoved events are raised here.
			this.mVertexRecords.Clear();
			// Pointing the sentinel back at itself restores the empty-chain state that Vertices
			// and Edges test for.
			this.mHeaderRecord.Next = this.mHeaderRecord;
			this.mHeaderRecord.Prev = this.mHeaderRecord;
			this.mEdgeCount = 0;
			this.mReversedEdges.Clear();
		}

		/// <summary>
		/// Remove the vertices that meet a removal criterion
		/// </summary>
		/// <param name="pred">An IVertexPredicate that determines the vertices to be removed</param>
		/// <returns>The number of vertices removed</returns>
		public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
		{
			// Matches are copied into a list before removing. Removal relinks the chain that
			// Vertices walks, so removing while walking would disturb the walk.
			List<TVertex> l = new List<TVertex>(Vertices.FindWhere(pred));
			RemoveVertices(l);
			// Returns the number of matches. Each matched vertex was present when the list was
			// taken, so each removal succeeds and this equals the number removed.
			return l.Count;
		}

		/// <summary>
		/// Remove the edges that meet a removal criterion
		/// </summary>
		/// <param name="pred">An IEdgePredicate that determines the edges to be removed</param>
		/// <returns>The number of edges removed</returns>
		public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
		{
			// Matching edges are copied first, because RemoveEdges shrinks the out-lists that
			// Edges reads by index.
			List<TEdge> l = new List<TEdge>(Edges.FindWhere(pred));
			RemoveEdges(l);
			return l.Count;
		}

		#endregion

		#region IEdgeReversibleGraph members

		/// <summary>
		/// Reverse an edge. If e is not in the graph or is null, unpredictable behavior can
		/// result. If the edge is a selfloop, it is ignored. If the edge is in the graph, it 
		/// is reversed, otherwise an exception is thrown and the behavior is unpredictable.
		/// </summary>
		/// <param name="e">The edge to reverse</param>
		public virtual void ReverseEdge(TEdge e)
		{
			// u and t are the expected source and target vertices, not the ones
			// in the edge because it might already be reversed
			var reversed = mReversedEdges.ContainsKey(e);
			// The expected source comes from the reversal set, not from Vertex1, so an already
			// reversed edge (a, b) is found under b.
			TVertex u = reversed ? e.Vertex2 : e.Vertex1;
			VertexRecord vrs;
			if(!mVertexRecords.TryGetValue(u, out vrs))
				throw new VertexNotFoundException("Source vertex not in graph");

			TVertex t = reversed ? e.Vertex1 : e.Vertex2;
			VertexRecord vrt;
			if(!mVertexRecords.TryGetValue(t, out vrt))
				throw new VertexNotFoundException("Target vertex not in graph");

			// A self-loop only has its presence checked. Its lists, its flag and the events stay
			// untouched, because reversing it would change nothing.
			if(u.Equals(t))
			{
				if(!vrs.OutEdges.Contains(e))
					throw new ArgumentException("Edge is not in the graph");
			}
			else
			{
				// Runs before any list changes, so a rejected reversal leaves the graph as it was.
				// It fails if any edge already runs from t to u.
				if(!mAllowParallelEdges && OutEdges(t, u).Exists())
					throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");

				// Presence is proven by removing e from u's out-list. If e is absent, the
				// exception is thrown before any other list is modified.
				if(!vrs.OutEdges.Remove(e))
					throw new ArgumentException("Edge is not in the graph");

				// Moves e to the opposite lists. For edge (a, b): it leaves a.Out and b.In and
				// enters b.Out and a.In, so Source(e) becomes b.
				vrt.InEdges.Remove(e);
				vrt.OutEdges.Add(e);
				vrs.InEdges.Add(e);

				// Toggles the flag, so a second reversal moves e back and clears it. The flag
				// never marks an edge stored in its natural direction.
				if(reversed)
					mReversedEdges.Remove(e);
				else
					mReversedEdges.Add(e, true);

				OnEdgeReversed(e);
			}
		}

		/// <summary>
		/// Reverse multiple edges. For each edge in e that is in the graph, is not
		/// null and is not a self loop, reverse it.
		/// </summary>
		/// <param name="edges">The edges to reverse</param>
		public void ReverseEdges(IEnumerable<TEdge> edges)
		{
			// Reversal is not atomic across the batch. An exception stops the loop, and edges
			// already reversed stay reversed.
			foreach(TEdge e in edges)
				ReverseEdge(e);
		}

		/// <summary>
		/// Notify when an edge is reversed.
		/// </summary>
		public event EdgeAction<TVertex, TEdge> EdgeReversed;

		/// <summary>
		/// Raise the EdgeReversed event
		/// </summary>
		/// <param name="e">The edge being reversed</param>
		protected virtual void OnEdgeReversed(TEdge e)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			EdgeAction<TVertex, TEdge> handler = EdgeReversed;
			if(handler != null)
				handler(e);
		}

		#endregion

		#region IMutableEdgeReversibleGraph members

		/// <summary>
		/// Reverse the edges that meet a reversal criterion. 
		/// </summary>
		/// <param name="pred">An IEdgePredicate that determine the edges to be reversed</param>
		/// <returns>The number of edges affected</returns>
		public int ReverseEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
		{
			// A null predicate is rejected before any edge is examined.
			if(pred == null)
				throw new ArgumentNullException("predicate");

			// Matching edges are collected first, because each reversal moves an edge into a
			// different out-list while Edges walks those lists.
			List<TEdge> edgeList = new List<TEdge>(Edges.FindWhere(pred));
			ReverseEdges(edgeList);
			// Returns the number of edges matched, including self-loops, which ReverseEdge leaves
			// unchanged.
			return edgeList.Count;
		}

		#endregion


		#region IMutableAdjacencyListGraph members

		/// <summary>
		/// Clear all edges out of v. Does nothing if no edges out of v
		/// </summary>
		/// <param name="v">The source vertex</param>
		public void ClearAdjEdges(TVertex v)
		{
			// Only edges out of v are removed. In-edges from other vertices stay.
			ClearOutEdges(v);
		}

		/// <summary>
		/// Remove all edges from v that meet some removal criterion.
		/// Slightly different from OutEdges(v).FindWhere(...). Special
		/// cases when a selfloop is added; you can't remove it twice.
		/// </summary>
		/// <param name="v">The source vertex</param>
		/// <param name="pred">An IEdgePredicate to test whether or not to remove an edge</param>
		/// <returns>The number of edges removed</returns>
		public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
		{
			// Uses the same removal path as RemoveOutEdgeIf. A self-loop appears once in the
			// out-list, so it is removed only once.
			return RemoveOutEdgeIf(v, pred);
		}

		#endregion


		#region Support functions, event raisers

		/// <summary>
		/// Add an edge, possibly already reversed, to the graph
		/// </summary>
		/// <param name="e">The edge</param>
		/// <param name="reversed">If true, reverse e while adding</param>
		/// <returns>True if edge was added, false if it could not be added</returns>
		public virtual bool AddEdge(TEdge e, bool reversed)
		{
			// With reversed true, an edge (a, b) is stored as b to a: it goes into b's out-list
			// and a's in-list, and it is flagged so that Source returns b.
			TVertex u = reversed ? e.Vertex2 : e.Vertex1;
			VertexRecord vrs;
			// A missing endpoint throws at once, so no edge ever references a vertex without a
			// record.
			if(!mVertexRecords.TryGetValue(u, out vrs))
				throw new VertexNotFoundException("Source vertex not in graph");

			TVertex v = reversed ? e.Vertex1 : e.Vertex2;
			VertexRecord vrt;
			if(!mVertexRecords.TryGetValue(v, out vrt))
				throw new VertexNotFoundException("Target vertex not in graph");

			bool parallel;
			// Checks run in this order: duplicate, which returns false; parallel, which throws if
			// forbidden; self-loop, which throws if forbidden. Nothing has been changed when any
			// of them fires.
			bool found = CheckEdge(e, vrs, vrt, out parallel);
			// An edge already stored in the other direction sits in the opposite lists, so it is
			// looked up under its current source.
			if(!found && !SkipEdgeChecks && reversed != mReversedEdges.ContainsKey(e))
				found = ContainsEdge(e);
			if(found)
				return false;

			if(parallel && !mAllowParallelEdges)
				throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
			if(!mAllowSelfLoops && u.Equals(v))
				throw new SelfLoopsNotAllowedException("Self loops not allowed");

			// The counter, both lists, the self-loop count and the flag are all updated before the
			// event, so handlers see every view of the edge.
			++this.mEdgeCount;
			vrs.OutEdges.Add(e);
			vrt.InEdges.Add(e);
			// A self-loop goes into the same record's out-list and in-list, and it is also counted
			// in that record's SelfLoopCount.
			if(u.Equals(v))
				++vrs.SelfLoopCount;
			if(reversed)
				mReversedEdges.Add(e, true);

			OnEdgeAdded(e);
			return true;
		}

		private bool CheckEdge(TEdge e, VertexRecord vrs, VertexRecord vrt, out bool parallelEdge)
		{
			// With checks skipped, the method reports neither a duplicate nor a parallel edge, so
			// an edge already present would be stored a second time.
			if(SkipEdgeChecks)
			{
				parallelEdge = false;
				return false;
			}

			// Scans the shorter of the source's out-list and the target's in-list. For example, 2
			// out-edges at s and 5 in-edges at t means the out-list is scanned.
			TVertex s = vrs.Vertex;
			TVertex t = vrt.Vertex;
			List<TEdge> out1 = vrs.OutEdges;
			List<TEdge> in2 = vrt.InEdges;

			int parallelEdgeCount = 0;
			bool edgeFound = false;

			if(vrs.OutEdges.Count < vrt.InEdges.Count)
			{
				foreach(TEdge p in out1)
				{
					// Uses the edge's own Opposite to find the far end of each stored edge leaving
					// s. Every such edge counts as parallel if that far end is t.
					TVertex i = p.Opposite(s);
					if(i.Equals(t))
						++parallelEdgeCount;
					// The scan stops at e itself, so only edges stored ahead of it are counted.
					// That does not matter, because a found edge makes AddEdge return before the
					// parallel flag is read.
					if(p.Equals(e))
					{
						edgeFound = true;
						break;
					}
				}
			}
			else
			{
				foreach(TEdge p in in2)
				{
					// Same test from the target's side: an edge entering t whose other end is s is
					// counted as parallel.
					if(p.Opposite(t).Equals(s))
						++parallelEdgeCount;
					if(p.Equals(e))
					{
						edgeFound = true;
						break;
					}
				}
			}

			// Only whether any parallel edge exists matters to callers, not how many there are.
			parallelEdge = parallelEdgeCount > 0;
			return edgeFound;
		}

		/// <summary>
		/// Clear the out edges from a source vertex
		/// </summary>
		/// <param name="v">The source vertex</param>
		public void ClearOutEdges(TVertex v)
		{
			// Removes every edge leaving v, using a predicate that matches every edge.
			RemoveOutEdgeIf(v, new AnyEdgePredicate<TVertex, TEdge>());
		}

		/// <summary>
		/// Clear out adjacent edges from u that pass a removal criterion
		/// </summary>
		/// <param name="v">A vertex in the graph</param>
		/// <param name="pred">An IEdgePredicate to test whether or not to remove an edge</param>
		/// <returns>The number of edges removed</returns>
		public int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
		{
			// Both the null predicate and the unknown vertex are rejected before anything is
			// removed.
			if(pred == null)
				throw new ArgumentNullException("predicate");

			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// Matching edges are copied first, because RemoveEdges removes them from this same
			// out-list.
			List<TEdge> l = new List<TEdge>(vr.OutEdges.FindWhere(pred));
			this.RemoveEdges(l);
			// Returns the number matched. Every match is stored in the graph, so each one is
			// removed.
			return l.Count;
		}

		/// <summary>
		/// Clear a vertex's out edges and in edges
		/// </summary>
		/// <param name="v">The vertex</param>
		public void ClearEdges(TVertex v)
		{
			// Out-edges go first. A self-loop removed there has already left the in-list, so the
			// second call does not see it.
			ClearOutEdges(v);
			ClearInEdges(v);
		}

		/// <summary>
		/// Clear the in edges to a target vertex
		/// </summary>
		/// <param name="v">The vertex</param>
		public void ClearInEdges(TVertex v)
		{
			// Every edge entering v is removed through RemoveEdge, which finds each one under its
			// own source record.
			RemoveInEdgeIf(v, new AnyEdgePredicate<TVertex, TEdge>());
		}

		/// <summary>
		/// Clear the in edges to a vertex that meet a removal criterion
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <param name="pred">An IEdgePredicate to test whether or not to remove the edge</param>
		/// <returns>The number of edges removed</returns>
		public int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException(v.ToString());

			// The copy is needed because removing an edge also removes it from this in-list.
			List<TEdge> l = new List<TEdge>(vr.InEdges.FindWhere(pred));
			this.RemoveEdges(l);
			return l.Count;
		}

		/// <summary>
		/// Sorts the vertices in the graph, using a user supplied mechanism to rank
		/// vertices
		/// </summary>
		/// <param name="comp">An IComparer on TVertex</param>
		/// <returns>A sorted IEnumerable over all vertices</returns>
		/// <remarks>
		/// Avoid using sorting in the middle of broad or deep graph search algorithms
		/// because they need to traverse the structure multiple times to check for
		/// added and removed elements. 
		/// </remarks>
		public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
		{
			// The vertices are copied out and sorted apart from the chain. Only the links are
			// rebuilt, and the records and their edge lists stay where they are.
			List<TVertex> l = new List<TVertex>(Vertices);
			NgList.Sort(l, comp);

			// Resetting the sentinel empties the chain. Each record is then appended at the tail
			// in sorted order, using the same splice as AddVertex.
			this.mHeaderRecord.Next = this.mHeaderRecord;
			this.mHeaderRecord.Prev = this.mHeaderRecord;
			foreach(TVertex v in l)
			{
				VertexRecord vr = this.mVertexRecords[v];
				vr.Next = this.mHeaderRecord;
				vr.Prev = this.mHeaderRecord.Prev;
				this.mHeaderRecord.Prev.Next = vr;
				this.mHeaderRecord.Prev = vr;
			}
			// Returns the lazy Vertices walk, so it yields the new order and any changes made
			// later.
			return Vertices;
		}

		/// <summary>
		/// Sorts the adjacent edges out of a vertex v, using a user supplied mechanism
		/// to rank edges.
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <param name="comp">An IComparer on TEdge</param>
		/// <returns>A sorted IEnumerable over all edges out of v</returns>
		/// <remarks>
		/// Avoid using sorting in the middle of broad or deep graph search algorithms
		/// because they need to traverse the structure multiple times to check for
		/// added and removed elements. 
		/// 
		/// Calling OutEdges(u) when SortAdjEdges(u, ...) has been called multiple times 
		/// on a BGraph, an AListGraph, or an MListGraph results in the enumeration of all
		/// edges that are in the graph.
		/// </remarks>
		/// <exception cref="VertexNotFoundException">Thrown when u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
		{
			// Sorts only the out-list, so in-list order at the other endpoints is unchanged.
			return SortOutEdges(v, comp);
		}

		/// <summary>
		/// Sorts the adjacent edges out of a vertex v, using a user supplied mechanism
		/// to rank edges.
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <param name="comp">An IComparer on TEdge</param>
		/// <returns>A sorted IEnumerable over all edges out of v</returns>
		/// <remarks>
		/// Avoid using sorting in the middle of broad or deep graph search algorithms
		/// because they need to traverse the structure multiple times to check for
		/// added and removed elements. 
		/// 
		/// Calling OutEdges(u) when SortOutEdges(u, ...) has been called multiple times 
		/// on a BGraph, an AListGraph, or an MListGraph results in the enumeration of all
		/// edges that are in the graph.
		/// </remarks>
		/// <exception cref="VertexNotFoundException">Thrown when u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException("v");

			// Sorts the record's live list in place. Later OutEdges calls, and the Edges walk for
			// this vertex, yield the new order, and the returned list is that same list.
			List<TEdge> results = vr.OutEdges;
			NgList.Sort(results, comp);
			return results;
		}

		/// <summary>
		/// Sorts the incoming edges to a vertex v, using a user supplied mechanism
		/// to rank edges.
		/// </summary>
		/// <param name="v">The vertex</param>
		/// <param name="comp">An IComparer on TEdge</param>
		/// <returns>A sorted IEnumerable over all edges into v</returns>
		/// <remarks>
		/// Avoid using sorting in the middle of broad or deep graph search algorithms
		/// because they need to traverse the structure multiple times to check for
		/// added and removed elements. 
		/// 
		/// Calling InEdges(u) when SortInEdges(u, ...) has been called multiple times 
		/// on a BGraph, an AListGraph, or an MListGraph results in the enumeration of all
		/// edges that are in the graph.
		/// </remarks>
		/// <exception cref="VertexNotFoundException">Thrown when u is not a vertex in the graph</exception>
		public IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp)
		{
			VertexRecord vr;
			if(!mVertexRecords.TryGetValue(v, out vr))
				throw new VertexNotFoundException("v");

			// Sorts the live in-list in place, so later InEdges calls return the sorted order.
			List<TEdge> results = vr.InEdges;
			NgList.Sort(results, comp);
			return results;
		}

		/// <summary>
		/// An event raised when a vertex is added to the graph.
		/// </summary>
		public event VertexAction<TVertex> VertexAdded;

		/// <summary>
		/// Raise the VertexAdded event
		/// </summary>
		/// <param name="v">The vertex added</param>
		protected virtual void OnVertexAdded(TVertex v)
		{
			// Captured into a local before testing, the same way as the other event raisers.
			VertexAction<TVertex> handler = VertexAdded;
			if(handler != null)
				handler(v);
		}

		/// <summary>
		/// An event raised when a vertex is removed from the graph
		/// </summary>
		public event VertexAction<TVertex> VertexRemoved;

		/// <summary>
		/// Raise the VertexRemoved event
		/// </summary>
		/// <param name="v">The vertex removed</param>
		protected virtual void OnVertexRemoved(TVertex v)
		{
			// Called by RemoveVertex only after the vertex has left both the dictionary and the
			// chain.
			VertexAction<TVertex> handler = VertexRemoved;
			if(handler != null)
				handler(v);
		}

		/// <summary>
		/// An event raised when an edge is added to the graph
		/// </summary>
		public event EdgeAction<TVertex, TEdge> EdgeAdded;

		/// <summary>
		/// Raise the EdgeAdded event
		/// </summary>
		/// <param name="e">The edge added to the graph</param>
		protected virtual void OnEdgeAdded(TEdge e)
		{
			// Called by AddEdge once the edge is in both lists and counted.
			EdgeAction<TVertex, TEdge> handler = EdgeAdded;
			if(handler != null)
				handler(e);
		}

		/// <summary>
		/// An event raised when an edge is removed from the graph
		/// </summary>
		public event EdgeAction<TVertex, TEdge> EdgeRemoved;

		/// <summary>
		/// Raise the EdgeRemoved event
		/// </summary>
		/// <param name="e">The edge being removed from the graph</param>
		protected virtual void OnEdgeRemoved(TEdge e)
		{
			// Called by RemoveEdge after the lists, the reversal set and the counters are updated.
			EdgeAction<TVertex, TEdge> handler = EdgeRemoved;
			if(handler != null)
				handler(e);
		}

		#endregion

		#region Private vertex structure definition

		/// <summary>
		/// Private helper class that holds a vertex, its edge lists and its links in the vertex order list
		/// </summary>
		private class VertexRecord
		{
			/// <summary>
			/// Holds the edges whose current source is this vertex. They are stored in insertion
			/// order unless SortOutEdges has reordered them.
			/// </summary>
			private readonly List<TEdge> mOutEdges;
			/// <summary>
			/// Holds the edges whose current target is this vertex. A self-loop appears here and in
			/// the out-list.
			/// </summary>
			private readonly List<TEdge> mInEdges;

			public TVertex Vertex { get; private set; }

			/// <summary>
			/// Increased by AddEdge and decreased by RemoveEdge for edges whose two endpoints are
			/// both this vertex.
			/// </summary>
			public int SelfLoopCount { get; set; }

			/// <summary>
			/// Chain links used by Vertices, Edges, AddVertex, RemoveVertex and SortVertices. They
			/// are null until AddVertex splices the record in.
			/// </summary>
			public VertexRecord Next { get; set; }
			public VertexRecord Prev { get; set; }

			public List<TEdge> OutEdges { get { return mOutEdges; } }
			public List<TEdge> InEdges { get { return mInEdges; } }

			/// <summary>
			/// Per-vertex record with empty edge lists. It joins the chain only when AddVertex sets
			/// its links.
			/// </summary>
			public VertexRecord(TVertex v)
			{
				this.Vertex = v;
				this.SelfLoopCount = 0;
				this.mOutEdges = new List<TEdge>();
				this.mInEdges = new List<TEdge>();
				this.Next = null;
				this.Prev = null;
			}

			/// <summary>
			/// Builds the sentinel. Its null lists are never read, because every walk stops before
			/// returning to the header, and its self-links make an empty chain.
			/// </summary>
			public VertexRecord()
			{
				this.Vertex = default(TVertex);
				this.SelfLoopCount = 0;
				this.mOutEdges = null;
				this.mInEdges = null;
				this.Next = this;
				this.Prev = this;
			}
		}

		#endregion
	}
}
