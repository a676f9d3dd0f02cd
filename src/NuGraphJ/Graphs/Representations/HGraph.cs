/*
 * A graph holds exactly one backing structure, a BGraph when constructed directed and a UGraph
 * otherwise, and forwards each operation to it after testing a fixed direction flag. Operations
 * meaningful to both kinds go to whichever structure exists. Undirected-only operations such as
 * UEdges and UDegree, and directed-only ones such as OutEdges, InEdges, Degree and reversal, throw
 * HybridGraphException on the other kind. Single-item add, remove and reverse methods raise their
 * event only after the backing graph reports success, and bulk methods loop over them so that each
 * item raises its own event. Clear, the predicate removals and the per-vertex clearing methods
 * forward directly and raise no events.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Predicates;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using Traversals = i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
	/// <summary>
	/// This structure is a hybrid graph that is backed either by a directed or by an undirected
	/// adjacency graph, chosen at construction time.  The feature that differentiates this graph from the
	/// <see cref="VertexAndEdgeListGraph{TVertex, TEdge}"/> is the degree of performance required during
	/// traversal of the UEdges(TVertex) or OutEdges(TVertex), InEdges(TVertex)
	/// methods.  Although a general VertexAndEdgeListGraph will provide those same methods, performance
	/// requires adding new edges and computing either the oppoosite edge or the in/out degree
	/// of a vertex. This graph provides those methods with performance in mind.
	/// 
	/// Operations that only make sense for the other kind of graph throw a
	/// <see cref="HybridGraphException"/>.
	/// </summary>
	/// <typeparam name="TVertex">The vertex type that the graph holds.</typeparam>
	/// <typeparam name="TEdge">The edge type that the graph holds.</typeparam>
	public class HGraph< TVertex, TEdge > : IMutableGraph< TVertex, TEdge >,
		IMutableVertexListGraph< TVertex, TEdge >, ISortableVertexListGraph< TVertex, TEdge >,
		IMutableEdgeListGraph< TVertex, TEdge >, 
		IMutableUndirectedAdjacencyListGraph< TVertex, TEdge >, ISortableUndirectedAdjacencyListGraph< TVertex, TEdge >,
		IMutableBidirectionalAdjacencyListGraph< TVertex, TEdge >, IMutableDirectedAdjacencyListGraph< TVertex, TEdge >,
		IMutableAdjacencyListGraph< TVertex, TEdge >, 
		ISortableBidirectionalAdjacencyListGraph< TVertex, TEdge >, ISortableDirectedAdjacencyListGraph< TVertex, TEdge >,
		ISortableAdjacencyListGraph< TVertex, TEdge >,
		IReversibleEdgeListGraph< TVertex, TEdge >, IEdgeReversibleGraph< TVertex, TEdge >,
		Traversals.IUndirectedVertexAndEdgeListGraph< TVertex, TEdge >, Traversals.IUndirectedVertexListGraph< TVertex, TEdge >,
		Traversals.IBidirectionalVertexAndEdgeListGraph< TVertex, TEdge >, Traversals.IBidirectionalVertexListGraph< TVertex, TEdge >,
		Traversals.IDirectedVertexAndEdgeListGraph< TVertex, TEdge >, Traversals.IDirectedVertexListGraph< TVertex, TEdge >, 
		Traversals.IVertexAndEdgeListGraph< TVertex, TEdge >,
		IVertexListGraph< TVertex, TEdge >, IEdgeListGraph< TVertex, TEdge >,
		IHybridAdjacencyListGraph< TVertex, TEdge >, IUndirectedAdjacencyListGraph< TVertex, TEdge >,
		IBidirectionalAdjacencyListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>,
		IAdjacencyListGraph<TVertex, TEdge>,
		IObservableGraph< TVertex, TEdge >, IVertexObservableGraph< TVertex, TEdge >,
		IVertexMutableGraph< TVertex, TEdge >, IEdgeObservableGraph< TVertex, TEdge >,
		IEdgeMutableGraph< TVertex, TEdge >, IGraph< TVertex, TEdge > where TEdge : IEdge<TVertex>
	{
		#region Private members
		/// <summary>
		/// The boolean value of the feature that stores if the graph is directed or not.  The
		/// boolean value supplied is final and can never be changed after construction.
		/// </summary>
		private readonly bool mIsDirected;

		/// <summary>
		/// The directed adjacency list graph that stores directed edges.
		/// </summary>
		private readonly BGraph< TVertex, TEdge > mDirectedGraph;

		/// <summary>
		/// The undirected adjacency list graph that stores undirected edges.
		/// </summary>
		private readonly UGraph< TVertex, TEdge > mUndirectedGraph;

		// This message is thrown when the graph is directed and an undirected-only member such as
		// UEdges or UDegree is called; the name describes the graph's state, not the member that
		// was called.
		private const string DirectedStateException = "Invalid operation on a directed hybrid graph";
		// This message is thrown when the graph is undirected and a directed-only member such as
		// OutEdges, InEdges, Degree or ReverseEdge is called.
		private const string UndirectedStateException = "Invalid operation on an undirected hybrid graph";
		#endregion

		#region Constructors

		/// <summary>
		/// A constructor that constructs a hybrid graph with the given
		/// bool indicating ifi it is directed or undirected.
		/// </summary>
		/// <param name="directed">The bool value indicating it the graph is
		/// directed or undirected.</param>
		public HGraph( bool directed ) : this( directed, true, true, 0 )
		{}

		/// <summary>
		/// A constructor that constructs a hybrid graph with the given
		/// bool indicating ifi it is directed or undirected.
		/// </summary>
		/// <param name="vertexCapacity">The capacity that the grpah
		/// should be initially created with.</param>
		/// <param name="directed">The bool value indicating it the graph is
		/// directed or undirected.</param>
		public HGraph( bool directed, int vertexCapacity ) : this( directed, true, true, vertexCapacity )
		{}


		/// <summary>
		/// A constructor that constructs a hybrid graph with the given
		/// bool indicating ifi it is directed or undirected.
		/// </summary>
		/// <param name="directed">The bool value indicating it the graph is
		/// directed or undirected.</param>
		/// <param name="allowSelfLoops">The bool value indicating it the graph will allow
		/// self-loops.</param>
		/// <param name="allowParallelEdges">The bool value indicating it the graph will allow
		/// parallel edges.</param>
		public HGraph( bool directed, bool allowSelfLoops, bool allowParallelEdges ) : this( directed, allowSelfLoops, allowParallelEdges, 0 )
		{}

        /// <summary>
        /// A constructor that constructs a hybrid graph with the given
        /// bool indicating ifi it is directed or undirected.
        /// </summary>
        /// <param name="directed">The bool value indicating it the graph is
        /// directed or undirected.</param>
        /// <param name="allowSelfLoops">The bool value indicating it the graph will allow
        /// self-loops.</param>
        /// <param name="allowParallelEdges">The bool value indicating it the graph will allow
        /// parallel edges.</param>
        /// <param name="vertexCapacity">The capacity that the grpah
        /// should be initially created with.</param>
        public HGraph(bool directed, bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
        {
            // The flag is set first and is readonly, and it alone decides which backing field is
            // non-null. Every member below tests this flag rather than the fields, so only the one
            // structure created here is ever dereferenced.
            mIsDirected = directed;

            if (mIsDirected)
            {
                // A directed graph is backed by BGraph, which supplies the in-edge and reversal
                // members used below. The three arguments go to it unchanged, so HGraph(true) gets
                // a BGraph that allows self-loops and parallel edges and starts at capacity 0.
                mDirectedGraph = new BGraph<TVertex, TEdge>(allowSelfLoops, allowParallelEdges, vertexCapacity);
                mUndirectedGraph = null;
            }
            else
            {
                mDirectedGraph = null;
                // The undirected case mirrors the directed one with a UGraph and leaves
                // mDirectedGraph null.
                mUndirectedGraph = new UGraph<TVertex, TEdge>(allowSelfLoops, allowParallelEdges, vertexCapacity);
            }
        }
		#endregion

		#region Public query methods


		/// <summary>
		/// A read-only property that indicates if the graph is directed or undirected.
		/// </summary>
		public bool IsDirected
		{
			get { return mIsDirected; }
		}


		/// <summary>
		/// A read-only property that indicates if the graph allows
		/// self-loops or not.
		/// </summary>
		public bool AllowSelfLoops
		{
			get { return mIsDirected ? mDirectedGraph.AllowSelfLoops : mUndirectedGraph.AllowSelfLoops; }
		}

		/// <summary>
		/// A read-only property that indicates if the graph allows
		/// parallel edges or not.
		/// </summary>
		public bool AllowParallelEdges
		{
			get { return mIsDirected ? mDirectedGraph.AllowParallelEdges : mUndirectedGraph.AllowParallelEdges; }
		}

		/// <summary>
		/// A read-only property indicating the source vertex of the given
		/// edge.
		/// </summary>
		/// <param name="e">The Edge that is being queried for its source.</param>
		/// <returns>The source vertex of the edge.</returns>
		public TVertex Source(TEdge e)
		{
			// Source and Target are plain two-way dispatches; both backing types provide them, so
			// neither can throw HybridGraphException here.
			if (mIsDirected)
			{
				return mDirectedGraph.Source(e);
			}
			else //Undirected
			{
				return mUndirectedGraph.Source(e);
			}
		}

		/// <summary>
		/// A read-only property indicating the target vertex of the given
		/// edge.
		/// </summary>
		/// <param name="e">The Edge that is being queried for its target.</param>
		/// <returns>The target vertex of the edge.</returns>
		public TVertex Target(TEdge e)
		{
			if (mIsDirected)
			{
				return mDirectedGraph.Target(e);
			}
			else //Undirected
			{
				return mUndirectedGraph.Target(e);
			}
		}

		/// <summary>
		/// A read-only property indicating the opposite vertex of the edge e
		/// with respect to the given vertex.
		/// </summary>
		/// <param name="e">The Edge that is being queried for its source.</param>
		/// <param name="v">The vertex with respect to the opposite is taken.</param>
		/// <returns>The vertex opposite to v edge e.</returns>
		public TVertex Opposite(TEdge e, TVertex v)
		{
			// Neither backing graph is passed to this call, so the result depends on e and v alone
			// and does not reflect whether e belongs to this graph.
			return GraphUtilities.Opposite(e, v);
		}
		/// <summary>
		/// Clears the graph by removing all the vertices and edges in that graph.
		/// </summary>
		public virtual void Clear()
		{
			// Only the active backing graph is emptied, and no VertexRemoved or EdgeRemoved events
			// are raised, so listeners that mirror this graph must be reset separately.
			if (mIsDirected)
			{
				mDirectedGraph.Clear();
			}
			else //Undirected
			{
				mUndirectedGraph.Clear();
			}
		}


		#endregion

		#region Vertex Methods



		/// <summary>
		/// Adds the given vertex v to the graph if it has not already been
		/// added as indicated by the specific graph implementation. 
		/// </summary>
		/// <param name="v">The vertex that is being added to the graph.</param>
		/// <returns>True if the vertex was added and false if the vertex was not added.</returns>
		public virtual bool AddVertex(TVertex v)
		{
			// The backing graph decides whether v is new. The event follows only a true result, so
			// a repeated add that returns false notifies nobody.
			bool result = mIsDirected ? mDirectedGraph.AddVertex( v ) : mUndirectedGraph.AddVertex( v );

			//If the operation was successful, raise the
			//corresponding event.
			if( result == true )
			{
				OnVertexAdded( v );
			}

			return result;		
		}

		/// <summary>
		/// Adds the given collection of vertices to the graph, returning the number
		/// of vertices actually added.
		/// </summary>
		/// <param name="vertices">The collection of vertices to be added to the graph.</param>
		/// <returns>The number of vertices added.</returns>
		public int AddVertices( IEnumerable< TVertex > vertices )
		{
			int count = 0;

			foreach( TVertex v in vertices )
			{
				// Every item goes through the virtual AddVertex, so an override sees each one, and
				// only true results are counted. For [a, b, a] on a graph holding neither, the
				// second a returns false if the backing graph rejects it, giving a count of 2 and
				// two VertexAdded events.
				if( AddVertex( v ) == true )
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Removes the given vertex v from the graph if the vertex is contained
		/// in the graph as indicated by the specific graph implementation. 
		/// </summary>
		/// <param name="v">The vertex to be removed from the graph.</param>
		/// <returns>True if the vertex was removed and false if the vertex did not exist and could not
		/// be removed.</returns>
		public virtual bool RemoveVertex(TVertex v)
		{
			// VertexRemoved is raised only after the backing graph's RemoveVertex has returned
			// true. A vertex that was never added gives false and no event.
			bool result = mIsDirected ? mDirectedGraph.RemoveVertex( v ) : mUndirectedGraph.RemoveVertex( v );

			//If the removal was successful, raise the
			//corresponding event.
			if( result == true )
			{
				OnVertexRemoved( v );
			}

			return result;		
		}

		/// <summary>
		/// Removes a collection of vertices from the graph.
		/// </summary>
		/// <param name="vertices">The collection of vertices to be removed.</param>
		/// <returns>The number of vertices removed.</returns>
		public int RemoveVertices( IEnumerable< TVertex > vertices )
		{
			int count = 0;

			foreach( TVertex v in vertices )
			{
				// Vertices that are absent return false and are left out of the count, so removing
				// [a, x] when only a is present returns 1. An exception partway through leaves the
				// earlier removals in place.
				if( RemoveVertex( v ) == true )
				{
					count++;
				}
			}

			return count;
		}
		#endregion

		#region Edge Methods


		/// <summary>
		/// Adds the given edge to the graph and if the edge being added already exists in the
		/// graph, this method returns false.  The specific graph implementation will dictate the behavior
		/// of whether or not the graph allows parallel edges or self-loops.
		/// </summary>
		/// <param name="e">The edge that is being added.</param>
		/// <returns>True if the edge was added and false if the edge was not added.</returns>
		public virtual bool AddEdge(TEdge e)
		{
			// Whether a duplicate, parallel edge or self-loop is accepted depends on the flags the
			// backing graph received at construction. Only a true result raises EdgeAdded.
			bool result = mIsDirected ? mDirectedGraph.AddEdge( e ) : mUndirectedGraph.AddEdge( e );

			//If the operation was successful, raise the
			//corresponding event.
			if( result == true )
			{
				OnEdgeAdded( e );
			}

			return result;
		}

		/// <summary>
		/// Adds a collection of edges to the graph and returns the count of those edges
		/// added.
		/// </summary>
		/// <param name="edges">An enumeration of edges to be added to the graph.</param>
		/// <returns>The number of edges added.</returns>
		public int AddEdges( IEnumerable< TEdge > edges )
		{
			int count = 0;

			foreach( TEdge e in edges )
			{
				// Each edge is routed through the virtual AddEdge(TEdge), so EdgeAdded fires once
				// per accepted edge in enumeration order, and an exception partway through leaves
				// the earlier edges added.
				if( AddEdge( e ) == true )
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Removes the given edge from the graph if it is part of the graph as
		/// indicated by the specific graph implementation.
		/// </summary>
		/// <param name="e">The edge that is to be removed from the graph.</param>
		/// <returns>True if the edge was removed and false if the edge was not removed.</returns>
		public virtual bool RemoveEdge(TEdge e)
		{
			// EdgeRemoved is raised only when the backing graph reports that it removed e.
			bool result = mIsDirected ? mDirectedGraph.RemoveEdge( e ) : mUndirectedGraph.RemoveEdge( e );

			//If the removal was successful, raise the
			//corresponding event.
			if( result == true )
			{
				OnEdgeRemoved( e );
			}

			return result;
		}

		/// <summary>
		/// Removes a collection of edges from the graph.
		/// </summary>
		/// <param name="edges">The enumeration of edges to be removed.</param>
		/// <returns>The number of edges removed.</returns>
		public int RemoveEdges( IEnumerable< TEdge > edges )
		{
			int count = 0;

			foreach( TEdge  e in edges )
			{
				// Only true results are counted, so edges listed twice or not present add nothing
				// to the total.
				if( RemoveEdge( e ) == true )
				{
					count++;
				}
			}

			return count;
		}

		#endregion

		#region IVertexListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Read-only property that gives the number of vertices in the graph.
		/// </summary>
		public int VertexCount
		{
			// The count and emptiness properties read the active backing graph on every access, so
			// they reflect the latest change; HGraph caches nothing.
			get { return mIsDirected ? mDirectedGraph.VertexCount : mUndirectedGraph.VertexCount; }

		}

		/// <summary>
		/// Read-only property that indicates if the graph is empty (has no Vertices).
		/// </summary>
		public bool IsVerticesEmpty
		{
			get { return mIsDirected ? mDirectedGraph.IsVerticesEmpty : mUndirectedGraph.IsVerticesEmpty; }
		}

		/// <summary>
		/// Read-only property returning all the Vertices in this graph.
		/// </summary>
		public IEnumerable< TVertex > Vertices
		{
			// The backing graph's enumerable is returned directly, without HGraph making a copy of
			// its own.
			get { return mIsDirected ? mDirectedGraph.Vertices : mUndirectedGraph.Vertices; }
		}

		/// <summary>
		/// Determines the if the vertex v is in the graph.
		/// </summary>
		/// <param name="v">The vertex to search for in the graph.</param>
		/// <returns>True if the vertex has been added to the graph and false
		/// if the vertex has not been added to the graph.</returns>
		public bool ContainsVertex( TVertex v )
		{
			return mIsDirected ? mDirectedGraph.ContainsVertex( v ) : mUndirectedGraph.ContainsVertex( v );
		}
		#endregion

		#region IMutableVertexListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Removes all vertices in the graph that meet the criteria of the
		/// predicate.
		/// </summary>
		/// <param name="pred">The vertex predicate that is the criteria for removing
		/// vertices from the graph.</param>
		/// <returns>The number of vertices removed.</returns>
		public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
		{
			// This forwards straight to the backing graph and bypasses RemoveVertex, so no
			// VertexRemoved event is raised for the vertices it removes. The returned count is the
			// one the backing graph reports.
			return mIsDirected ? mDirectedGraph.RemoveVertexIf( pred ) : mUndirectedGraph.RemoveVertexIf( pred );
		}

		#endregion

		#region ISortableVertexListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Method that returns a sorted sequence of vertices as defined by the comparer.
		/// </summary>
		/// <param name="comp">The comparer that defines the sort order of the sequence.</param>
		/// <returns>A sorted IEnumerable of vertices.</returns>
		public IEnumerable< TVertex > SortVertices(IComparer< TVertex > comp)
		{
			// HGraph keeps no ordering of its own; each call asks the backing graph for a sequence
			// ordered by comp.
			return mIsDirected ? mDirectedGraph.SortVertices( comp ) : mUndirectedGraph.SortVertices( comp );
		}
		#endregion

		#region IEdgeListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Read-only property that gives the number of edges in the graph.
		/// </summary>
		public int EdgeCount
		{
			get { return mIsDirected? mDirectedGraph.EdgeCount : mUndirectedGraph.EdgeCount; }
		}

		/// <summary>
		/// Read-only property that indicates if the graph is empty (has no Edges).
		/// </summary>
		public bool IsEdgesEmpty
		{
			get { return mIsDirected ? mDirectedGraph.IsEdgesEmpty : mUndirectedGraph.IsEdgesEmpty; }
		}

		/// <summary>
		/// Read-only property returning all the Edges in this graph.
		/// </summary>
		public IEnumerable< TEdge > Edges
		{
			get { return mIsDirected ? mDirectedGraph.Edges : mUndirectedGraph.Edges; }
		}

		/// <summary>
		/// Determines the if the edge e is in the graph.
		/// </summary>
		/// <param name="e">The edge to search for in the graph.</param>
		/// <returns>True if the edge has been added to the graph and false
		/// if the edge has not been added to the graph.</returns>
		public bool ContainsEdge( TEdge e )
		{
			return mIsDirected ? mDirectedGraph.ContainsEdge( e ) : mUndirectedGraph.ContainsEdge( e );
		}

		#endregion

		#region IMutableEdgeListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Removes all edges in the graph that meet the criteria of the
		/// predicate.
		/// </summary>
		/// <param name="pred">The edge predicate that is the criteria for removing
		/// edges from the graph.</param>
		/// <returns>The number of edges removed.</returns>
		public int RemoveEdgeIf(IEdgePredicate< TVertex, TEdge > pred)
		{
			// Like RemoveVertexIf, this bypasses RemoveEdge, so the edges it removes raise no
			// EdgeRemoved events.
			return mIsDirected ? mDirectedGraph.RemoveEdgeIf( pred ) : mUndirectedGraph.RemoveEdgeIf( pred );
		}

		#endregion

		#region IUndirectedAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// A read-only property that gives the count of the number of edges connected to a vertex.
		/// </summary>
		/// <param name="v">The reference vertex that the degree of the graph is computed for.</param>
		/// <returns>An integer value storing the degree of the reference vertex.</returns>
		public int AdjDegree(TVertex v)
		{
			// AdjDegree and the other Adj members are the direction-neutral view and work on both
			// kinds; on a directed graph, BGraph decides which edges count as adjacent.
			return mIsDirected ? mDirectedGraph.AdjDegree( v ) : mUndirectedGraph.AdjDegree( v );
		}

		/// <summary>
		/// Read-only property that indicates if the vertex v has no adjacent edges.
		/// </summary>
		public bool IsAdjEdgesEmpty(TVertex v)
		{
			return mIsDirected ? mDirectedGraph.IsAdjEdgesEmpty( v ) : mUndirectedGraph.IsAdjEdgesEmpty( v );
		}

		/// <summary>
		/// Read-only property returning all of the Edges adjacent to this vertex v.
		/// </summary>
		/// <param name="v">The vertex with respect to which all its adjacent edges are
		/// queried.</param>
		/// <returns>An IEnumerable of adjacent edges to the specific vertex v.</returns>
		public IEnumerable< TEdge > AdjEdges(TVertex v)
		{
			return mIsDirected ? mDirectedGraph.AdjEdges( v ) : mUndirectedGraph.AdjEdges( v );
		}

		/// <summary>
		/// Returns all of the edges between vertex u and vertex v
		/// </summary>
		/// <param name="u">The vertex representing the source of the edge being queried.</param>
		/// <param name="v">The vertex representing the target of the edge being queried.</param>
		/// <returns>An IEnumerable of parallel edges between vertex u and vertex v.</returns>
		public IEnumerable< TEdge > AdjEdges(TVertex u, TVertex v)
		{
			// Both vertices are forwarded in the caller's order without being swapped.
			return mIsDirected ? mDirectedGraph.AdjEdges( u, v ) : mUndirectedGraph.AdjEdges( u, v );
		}

		/// <summary>
		/// Clears adjacency list structure for the given vertex to contain
		/// no edges.  This handles all the back pointers and/or adjacency
		/// lists in the contained vertices so the graph remains a valid graph.
		/// </summary>
		/// <param name="v">The vertex to have the adjacency list structure cleared
		/// for.</param>
		public void ClearAdjEdges(TVertex v)
		{
			if( mIsDirected )
			{
				// The per-vertex clearing and predicate-removal members below hand off to the
				// backing graph, which keeps the other endpoints' lists consistent; HGraph raises
				// no EdgeRemoved events for them.
				mDirectedGraph.ClearAdjEdges( v );
			}
			else //Undirected
			{
				mUndirectedGraph.ClearAdjEdges( v );
			}
		}

		/// <summary>
		/// Removes edges from the adjcency list structure for the given vertex if
		/// the predicate evaluates to true for a given candidate to be
		/// removed edge in the adjacency list.
		/// </summary>
		/// <param name="v">The vertex for which the adjacency list has edges removed
		/// for.</param>
		/// <param name="pred">The predicate that ascertains if the edge candidate
		/// is removed from the adjacency list structure.</param>
		/// <returns>The count of edges that were removed from the adjacency list.</returns>
		public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate< TVertex, TEdge > pred )
		{
			// The returned count is the backing graph's count for v alone.
			return mIsDirected ? mDirectedGraph.RemoveAdjEdgeIf( v, pred ) : mUndirectedGraph.RemoveAdjEdgeIf( v, pred );
		}
		#endregion

		#region ISortableUndirectedAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Method that returns a sorted sequence of edges as defined by the comparer.
		/// </summary>
		/// <param name="comp">The comparer that defines the sort order of the sequence.</param>
		/// <param name="v">The vertex from which the enumeration of the various adjacency lists are being sorted with respect
		/// to.</param>
		/// <returns>A sorted IEnumerable of edges.</returns>
		public IEnumerable< TEdge > SortAdjEdges(TVertex v, IComparer< TEdge > comp)
		{
			return mIsDirected ? mDirectedGraph.SortAdjEdges( v, comp ) : mUndirectedGraph.SortAdjEdges( v, comp );
		}

		#endregion

		#region IBidirectionalAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// A read-only property that gives the count of the number of undirected edges connected to a vertex
		/// in the context of an undirected graph.
		/// </summary>
		/// <param name="v">The reference vertex that the degree of the graph is computed for.</param>
		/// <returns>An integer value storing the degree of the reference vertex.</returns>
		public int UDegree(TVertex v)
		{
			if( mIsDirected )
			{
				// This member is undirected-only: a directed graph throws instead of falling back
				// to AdjDegree, so code that may hold either kind should check IsDirected first or
				// use AdjDegree.
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				return mUndirectedGraph.UDegree( v );
			}
		}

		/// <summary>
		/// Read-only property that indicates if the vertex v has no undirected edges.
		/// </summary>
		public bool IsUEdgesEmpty(TVertex v)
		{
			if( mIsDirected )
			{
				// Each U member tests the flag before touching anything, so the call is rejected
				// on a directed graph and no backing structure is changed.
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				return mUndirectedGraph.IsUEdgesEmpty( v );
			}
		}

		/// <summary>
		/// Read-only property returning all of the Edges adjacent to this vertex v in the
		/// context of an undirected graph.
		/// </summary>
		/// <param name="v">The vertex with respect to which all its adjacent edges are
		/// queried.</param>
		/// <returns>An IEnumerable of adjacent edges to the specific vertex v.</returns>
		public IEnumerable< TEdge > UEdges(TVertex v)
		{
			if( mIsDirected )
			{
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				return mUndirectedGraph.UEdges( v );
			}
		}

		/// <summary>
		/// Returns all of the edges between vertex u and vertex v
		/// </summary>
		/// <param name="u">The vertex representing the source of the edge being queried.</param>
		/// <param name="v">The vertex representing the target of the edge being queried.</param>
		/// <returns>An IEnumerable of parallel edges between vertex u and vertex v.</returns>
		public IEnumerable< TEdge > UEdges(TVertex u, TVertex v)
		{
			if( mIsDirected )
			{
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				return mUndirectedGraph.UEdges( u, v );
			}
		}

		/// <summary>
		/// Clears the undirected list structure for the given vertex to contain
		/// no edges.  This handles all the back pointers and/or adjacency
		/// lists in the contained vertices so the graph remains a valid graph.
		/// </summary>
		/// <param name="v">The vertex to have the undirected list structure cleared
		/// for.</param>
		public void ClearUEdges( TVertex v )
		{
			// Because the throw precedes any change, calling this on a directed graph leaves the
			// graph untouched.
			if( mIsDirected )
			{
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				mUndirectedGraph.ClearUEdges( v );
			}
		}

		/// <summary>
		/// Removes edges from the undirected list structure for the given vertex if
		/// the predicate evaluates to true for a given candidate to be
		/// removed edge in the undirected list.
		/// </summary>
		/// <param name="v">The vertex for which the undirected list has edges removed
		/// for.</param>
		/// <param name="pred">The predicate that ascertains if the edge candidate
		/// is removed from the undirected list structure.</param>
		/// <returns>The count of edges that were removed from the undirected list.</returns>
		public int RemoveUEdgeIf(TVertex v, IEdgePredicate< TVertex, TEdge > pred )
		{
			if( mIsDirected )
			{
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				return mUndirectedGraph.RemoveUEdgeIf( v, pred );
			}
		}
		#endregion

		#region ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Method that returns a sorted sequence of edges as defined by the comparer.
		/// </summary>
		/// <param name="comp">The comparer that defines the sort order of the sequence.</param>
		/// <param name="v">The vertex from which the enumeration of the various edgeLists is being sorted with respect
		/// to.</param>
		/// <returns>A sorted IEnumerable of edges.</returns>
		public IEnumerable< TEdge > SortUEdges(TVertex v, IComparer< TEdge > comp)
		{
			if( mIsDirected )
			{
				throw new HybridGraphException( DirectedStateException );
			}
			else
			{
				// Sorting undirected lists is allowed only on the undirected kind; a directed
				// graph reaching this member has already thrown.
				return mUndirectedGraph.SortUEdges( v, comp );
			}
		}

		#endregion

		#region IDirectedAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// A read-only property that gives the count of the number of outgoing edges connected to a vertex
		/// in the context of a directed graph.
		/// </summary>
		/// <param name="v">The reference vertex that the out degree of the graph is computed for.</param>
		/// <returns>An integer value storing the out degree of the reference vertex.</returns>
		public int OutDegree(TVertex v)
		{
			if( mIsDirected )
			{				
				// OutDegree is the directed-only counterpart of UDegree; an undirected graph
				// throws with UndirectedStateException.
				return mDirectedGraph.OutDegree( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Read-only property that indicates if the vertex v has no outgoing edges.
		/// </summary>
		public bool IsOutEdgesEmpty(TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.IsOutEdgesEmpty( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Read-only property returning all of the outgoing Edges of this vertex v in the
		/// context of a directed graph.
		/// </summary>
		/// <param name="v">The vertex with respect to which all its adjacent edges are
		/// queried.</param>
		/// <returns>An IEnumerable of adjacent edges to the specific vertex v.</returns>
		public IEnumerable< TEdge > OutEdges(TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.OutEdges( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Returns all of the edges between vertex u and vertex v
		/// </summary>
		/// <param name="u">The vertex representing the source of the edge being queried.</param>
		/// <param name="v">The vertex representing the target of the edge being queried.</param>
		/// <returns>An IEnumerable of parallel edges between vertex u and vertex v.</returns>
		public IEnumerable< TEdge > OutEdges(TVertex u, TVertex v)
		{
			if( mIsDirected )
			{
				// The pair is forwarded in order to BGraph, which selects the edges from u to v
				// among u's outgoing edges.
				return mDirectedGraph.OutEdges( u, v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Adds the givden edge with a reversed indicator to the adjacency list stucture.
		/// </summary>
		/// <param name="e">The edge that is being added.</param>
		/// <param name="reversed">In the context of a directed graph, this value indicates if the
		/// edge that is being added should have the source and target reversed.  An example
		/// usage is if you are adding an edge to the adjacency list structure of the
		/// target, and the associated adjacency list structures are of a type that stores
		/// an edge once.  Then, this value should be true.  The value
		/// is false if the boolean value is irrelevant based on the nature of
		/// the data structures that represent the edge.</param>
		/// <returns>True if the edge was added and false if the edge was not added.</returns>
		public virtual bool AddEdge(TEdge e, bool reversed)
		{
			// This overload exists only for the directed case: an undirected graph throws rather
			// than ignoring reversed, even though AddEdge(TEdge) would accept the same edge.
			if( mIsDirected )
			{
				// reversed is passed to BGraph unchanged, and EdgeAdded receives e itself, so
				// listeners get the same notification as from AddEdge(TEdge).
				bool result = mDirectedGraph.AddEdge( e, reversed );

				//If the operation was successful, raise the
				//corresponding event.
				if( result == true )
				{
					OnEdgeAdded( e );
				}
				
				return result;
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Clears the outgoing list structure for the given vertex to contain
		/// no edges.  This handles all the back pointers and/or adjacency
		/// lists in the contained vertices so the graph remains a valid graph.
		/// </summary>
		/// <param name="v">The vertex to have the outgoing list structure cleared
		/// for.</param>
		public void ClearOutEdges(TVertex v)
		{
			if( mIsDirected )
			{
				// Clearing v's outgoing list is directed-only; the undirected equivalent is
				// ClearUEdges or ClearAdjEdges.
				mDirectedGraph.ClearOutEdges( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Removes edges from the outgoing list structure for the given vertex if
		/// the predicate evaluates to true for a given candidate to be
		/// removed edge in the outgoing list.
		/// </summary>
		/// <param name="v">The vertex for which the outgoing list has edges removed
		/// for.</param>
		/// <param name="pred">The predicate that ascertains if the edge candidate
		/// is removed from the outgoing list structure.</param>
		/// <returns>The count of edges that were removed from the outgoing list.</returns>
		public int RemoveOutEdgeIf(TVertex v, IEdgePredicate< TVertex, TEdge > pred )
		{
			if( mIsDirected )
			{
				return mDirectedGraph.RemoveOutEdgeIf( v, pred );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}
		#endregion

		#region ISortableDirectedAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Method that returns a sorted sequence of edges as defined by the comparer.
		/// </summary>
		/// <param name="comp">The comparer that defines the sort order of the sequence.</param>
		/// <param name="v">The vertex from which the enumeration of the various edgeLists is being sorted with respect
		/// to.</param>
		/// <returns>A sorted IEnumerable of edges.</returns>
		public IEnumerable< TEdge > SortOutEdges(TVertex v, IComparer< TEdge > comp)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.SortOutEdges( v, comp );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		#endregion

		#region IAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// A read-only property that gives the count of the number of edges connected to a vertex in 
		/// both directions in the context of a directed graph.
		/// </summary>
		/// <param name="v">The reference vertex that the degree of the graph is computed for.</param>
		/// <returns>An integer value storing the degree of the reference vertex.</returns>
		public int Degree(TVertex v)
		{
			// Degree is grouped with the directed members and throws on an undirected graph;
			// AdjDegree is the count available for both kinds.
			if( mIsDirected )
			{
				return mDirectedGraph.Degree( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// A read-only property that gives the count of the number of incoming edges connected to a vertex
		/// in the context of a directed graph.
		/// </summary>
		/// <param name="v">The reference vertex that the in degree of the graph is computed for.</param>
		/// <returns>An integer value storing the in degree of the reference vertex.</returns>
		public int InDegree(TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.InDegree( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Read-only property that indicates if the vertex v has no incoming edges.
		/// </summary>
		public bool IsInEdgesEmpty(TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.IsInEdgesEmpty( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Read-only property returning all of the incoming Edges of this vertex v in the
		/// context of a directed graph.
		/// </summary>
		/// <param name="v">The vertex with respect to which all its adjacent edges are
		/// queried.</param>
		/// <returns>An IEnumerable of adjacent edges to the specific vertex v.</returns>
		public IEnumerable< TEdge > InEdges(TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.InEdges( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Returns all of the edges between vertex u and vertex v
		/// </summary>
		/// <param name="u">The vertex representing the source of the edge being queried.</param>
		/// <param name="v">The vertex representing the target of the edge being queried.</param>
		/// <returns>An IEnumerable of parallel edges between vertex u and vertex v.</returns>
		public IEnumerable< TEdge > InEdges(TVertex u, TVertex v)
		{
			if( mIsDirected )
			{
				return mDirectedGraph.InEdges( u, v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Clears the edge list structures for the given vertex to contain
		/// no edges.  This handles all the back pointers and/or adjacency
		/// lists in the contained vertices so the graph remains a valid graph.
		/// </summary>
		/// <param name="v">The vertex to have the edge list structures cleared
		/// for.</param>
		public void ClearEdges(TVertex v)
		{
			if( mIsDirected )
			{
				// BGraph clears every list structure for v here, whereas ClearOutEdges and
				// ClearInEdges each clear one direction.
				mDirectedGraph.ClearEdges( v );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}

		}


		/// <summary>
		/// Clears the incoming list structure for the given vertex to contain
		/// no edges.  This handles all the back pointers and/or adjacency
		/// lists in the contained vertices so the graph remains a valid graph.
		/// </summary>
		/// <param name="v">The vertex to have the incoming list structure cleared
		/// for.</param>
		public void ClearInEdges( TVertex v )
		{
            if (mIsDirected)
            {
                // Incoming lists exist only in the directed BGraph, so the undirected kind throws.
                mDirectedGraph.ClearInEdges(v);
            }
            else
            {
                throw new HybridGraphException(UndirectedStateException);
            } 
		}

		/// <summary>
		/// Removes edges from the incoming list structure for the given vertex if
		/// the predicate evaluates to true for a given candidate to be
		/// removed edge in the incoming list.
		/// </summary>
		/// <param name="v">The vertex for which the incoming list has edges removed
		/// for.</param>
		/// <param name="pred">The predicate that ascertains if the edge candidate
		/// is removed from the incoming list structure.</param>
		/// <returns>The count of edges that were removed from the incoming list.</returns>
		public int RemoveInEdgeIf(TVertex v, IEdgePredicate< TVertex, TEdge > pred )
		{
			if( mIsDirected )
			{
				return mDirectedGraph.RemoveInEdgeIf( v, pred );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}
		#endregion

		#region ISortableAdjacencyListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Method that returns a sorted sequence of edges as defined by the comparer.
		/// </summary>
		/// <param name="comp">The comparer that defines the sort order of the sequence.</param>
		/// <param name="v">The vertex from which the enumeration of the various edgeLists is being sorted with respect
		/// to.</param>
		/// <returns>A sorted IEnumerable of edges.</returns>
		public IEnumerable< TEdge > SortInEdges(TVertex v, IComparer< TEdge > comp)
		{
			if( mIsDirected )
			{
				// Sorting incoming edges needs BGraph's in-edge lists, so only a directed graph
				// reaches the backing call.
				return mDirectedGraph.SortInEdges( v, comp );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		#endregion

		#region IReversibleEdgeListGraph<TVertex, TEdge> Members

		/// <summary>
		/// Reverses an edge, and fires appropriate events to update all 
		/// related data structures.
		/// </summary>
		/// <param name="e">The edge to be reversed.</param>
		public virtual void ReverseEdge(TEdge e)
		{
			if( mIsDirected )
			{
				// ReverseEdge returns no result, so EdgeReversed is raised whenever
				// BGraph.ReverseEdge returns normally; if that call throws, no event is raised.
				mDirectedGraph.ReverseEdge( e );
				OnEdgeReversed( e );
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		/// <summary>
		/// Reverses edges, and fires appropriate events to update all 
		/// related data structures.
		/// </summary>
		/// <param name="edges">The enumeration of edges to be reversed.</param>
		public void ReverseEdges( IEnumerable< TEdge > edges )
		{
			if( mIsDirected )
			{
				// The direction is checked once before the loop, and each edge still passes
				// through the virtual ReverseEdge, which raises EdgeReversed per edge. On an
				// undirected graph the throw comes before edges is enumerated, so a lazy sequence
				// is never started.
				foreach( TEdge e in edges )
				{
					ReverseEdge( e );
				}
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		#endregion

		#region IReversibleEdgeListGraph<TVertex, TEdge> Events

		// This event is raised once per edge reversed through ReverseEdge, which includes every
		// edge handled by ReverseEdges and ReverseEdgeIf.
		public event EdgeAction< TVertex, TEdge > EdgeReversed;

		protected virtual void OnEdgeReversed( TEdge e )
		{
			// The delegate is copied to a local before the null test, so a handler removed on
			// another thread between the test and the call cannot cause a NullReferenceException.
			// Every On method below uses the same pattern.
			EdgeAction< TVertex, TEdge > tmp = EdgeReversed;
			if( tmp != null )
			{
				tmp( e );
			}
		}


		#endregion

		#region IReversibleEdgeListGraph<TVertex, TEdge> Conditional Reverse Operations

		/// <summary>
		/// Predicate reverse of edges in a directed hybrid graph 
		/// in predicate prepass form.  That means that all the edges are 
		/// determined to be reversed in advance.  
		/// 
		/// This method allows a predicate to determine what edges will be
		/// reversed and returns the count of the edges reversed.
		/// </summary>
		/// <param name="pred">The predicate that determines if an edge will
		/// be reversed.</param>
		/// <returns>The number of edges reversed.</returns>
		public int ReverseEdgeIf(IEdgePredicate< TVertex, TEdge > pred)
		{
			if( mIsDirected )
			{
				// Null is rejected only on a directed graph; on an undirected one the
				// HybridGraphException is thrown first, whatever pred is.
				if( pred == null )
				{
					throw new ArgumentNullException( "predicate" );
				}

				// Matching edges are gathered into a list before any edge is reversed, so the
				// predicate sees every edge in its original orientation and the edge collection is
				// not changed while FindWhere walks it. For edges a->b and b->c with a predicate
				// matching edges whose source is a, only a->b is listed and reversed.
				List< TEdge > edgeRemovalList = new List< TEdge >( NgCollectionUtilities.FindWhere( mDirectedGraph.Edges, (INgPredicate< TEdge >)pred ) );
				ReverseEdges( edgeRemovalList );
			
				// The result is the size of the prepass list, which equals the number of
				// ReverseEdge calls made; with the example above this is 1.
				return edgeRemovalList.Count;
			}
			else
			{
				throw new HybridGraphException( UndirectedStateException );
			}
		}

		#endregion	

		#region IGraph<TVertex, TEdge> Events Members

		// This event is raised by AddVertex, and so by AddVertices, only after the backing graph
		// accepts the vertex.
		public event VertexAction< TVertex > VertexAdded;

		/// <summary>
		/// Shared invocation list that is fired when a vertex is removed from
		/// the graph.
		/// </summary>
		public event VertexAction< TVertex > VertexRemoved;

		// Both AddEdge overloads raise this event after a successful add; AddEdges raises it
		// through AddEdge(TEdge).
		public event EdgeAction< TVertex, TEdge > EdgeAdded;

		// RemoveEdge and RemoveEdges raise this event on success, but RemoveEdgeIf, the per-vertex
		// clear and remove members, and Clear do not.
		public event EdgeAction< TVertex, TEdge > EdgeRemoved;

		/// <summary>
		/// Method that raises the event when a vertex is added to the graph.
		/// </summary>
		/// <param name="v">The vertex that was added.</param>
		protected virtual void OnVertexAdded( TVertex v )
		{
			// The On methods are protected virtual, so a subclass can extend them; an override
			// that skips the base call silences VertexAdded for every add path, including
			// AddVertices.
			VertexAction< TVertex > tmp = VertexAdded;
			if( tmp != null )
			{
				tmp( v );
			}
		}

		/// <summary>
		/// Method that raises the event when a vertex is removed from the graph.
		/// </summary>
		/// <param name="v">The vertex that was removed.</param>
		protected virtual void OnVertexRemoved( TVertex v )
		{
			// This method runs after the backing graph has already removed v, so handlers cannot
			// veto the removal.
			VertexAction< TVertex > tmp = VertexRemoved;

			if( tmp != null )
			{
				tmp( v );
			}
		}

		/// <summary>
		/// Method that raises the event when an edge is added to the graph.
		/// </summary>
		/// <param name="e">The edge that was added.</param>
		protected virtual void OnEdgeAdded( TEdge e )
		{
			// Both AddEdge overloads call this method, so an override here sees directed
			// reversed-flag additions as well as plain ones.
			EdgeAction< TVertex, TEdge > tmp = EdgeAdded;
			if( tmp != null )
			{
				tmp( e );
			}
		}
		
		/// <summary>
		/// Method that raises the event when an edge is removed from the graph.
		/// </summary>
		/// <param name="e">The edge that was removed.</param>
		protected virtual void OnEdgeRemoved( TEdge e )
		{
			// Only RemoveEdge reaches this method, so it sees only edges removed one at a time or
			// through RemoveEdges.
			EdgeAction< TVertex, TEdge > tmp = EdgeRemoved;
			if( tmp != null )
			{
				tmp( e );
			}
		}
		#endregion
	}

}
