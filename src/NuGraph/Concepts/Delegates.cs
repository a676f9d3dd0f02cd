/*
 * Declares the graph concepts as small capability interfaces that other code combines through
 * generic constraints. Each graph interface derives from IGraph, then adds one capability: a
 * vertex list, an edge list, adjacency (adjacent, outgoing, incoming or undirected edges),
 * mutation, sorting or an embedding. An edge stores only Vertex1 and Vertex2, while source, target
 * and opposite endpoint are asked of the graph. Mutable and sortable interfaces join their
 * read-only counterpart by multiple inheritance, so one interface can carry several capabilities.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace i2.Notebook.NuGraph.Concepts
{
  /// <summary>
  /// A graph whose vertices provide their adjacent edges.
  /// </summary>
  public interface IAdjacencyListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Base adjacency view; the directed and undirected interfaces below build on it, and the
    /// two-argument AdjEdges overload narrows the query to edges between u and v.
    /// </summary>
    int AdjDegree(TVertex v);
    bool IsAdjEdgesEmpty(TVertex v);
    IEnumerable<TEdge> AdjEdges(TVertex v);
    IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v);
  }

  /// <summary>
  /// A directed graph that also provides the incoming edges of a vertex.
  /// </summary>
  public interface IBidirectionalAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Adds incoming-edge queries to the outgoing ones inherited from IDirectedAdjacencyListGraph,
    /// so a directed graph can be walked in both directions.
    /// </summary>
    int Degree(TVertex v);
    int InDegree(TVertex v);
    bool IsInEdgesEmpty(TVertex v);
    IEnumerable<TEdge> InEdges(TVertex v);
    IEnumerable<TEdge> InEdges(TVertex u, TVertex v);
  }

  /// <summary>
  /// An edge that can be copied onto a new pair of vertices.
  /// </summary>
  public interface ICloneableEdge<TVertex> : IEdge<TVertex>
  {
    /// <summary>
    /// Clone takes the two vertices the copy will connect and returns an ICloneableEdge rather than
    /// a concrete edge type.
    /// </summary>
    ICloneableEdge<TVertex> Clone(TVertex v1, TVertex v2);
  }

  /// <summary>
  /// A graph whose vertices provide their outgoing edges.
  /// </summary>
  public interface IDirectedAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Outgoing-edge queries; IBidirectionalAdjacencyListGraph, IEdgeReversibleGraph and
    /// IMappedGraph all extend this view.
    /// </summary>
    int OutDegree(TVertex v);
    bool IsOutEdgesEmpty(TVertex v);
    IEnumerable<TEdge> OutEdges(TVertex v);
    IEnumerable<TEdge> OutEdges(TVertex u, TVertex v);
  }

  /// <summary>
  /// Interface form of the EdgeFactory delegate declared in the NuGraph namespace; both take two
  /// vertices and return a TEdge.
  /// </summary>
  public interface IEdgeFactory<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    TEdge CreateEdge(TVertex v1, TVertex v2);
  }

  /// <summary>
  /// A graph that provides the list of its edges.
  /// </summary>
  public interface IEdgeListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Whole-graph edge access, independent of any adjacency structure.
    /// </summary>
    int EdgeCount { get; }
    bool IsEdgesEmpty { get; }
    IEnumerable<TEdge> Edges { get; }
    bool ContainsEdge(TEdge e);
  }

  /// <summary>
  /// A graph whose edges can be added and removed.
  /// </summary>
  public interface IEdgeMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Single-edge calls return bool and batch calls over an IEnumerable return int; EdgeAdded and
    /// EdgeRemoved use EdgeAction, which receives the edge alone.
    /// </summary>
    event EdgeAction<TVertex, TEdge> EdgeAdded;
    bool AddEdge(TEdge e);
    int AddEdges(IEnumerable<TEdge> edges);
    event EdgeAction<TVertex, TEdge> EdgeRemoved;
    bool RemoveEdge(TEdge e);
    int RemoveEdges(IEnumerable<TEdge> edges);
  }

  /// <summary>
  /// A directed graph whose edges can be reversed.
  /// </summary>
  public interface IEdgeReversibleGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// EdgeReversed uses the same EdgeAction signature as the add and remove events.
    /// </summary>
    void ReverseEdge(TEdge e);
    event EdgeAction<TVertex, TEdge> EdgeReversed;
  }

  /// <summary>
  /// An edge connecting two vertices.
  /// </summary>
  public interface IEdge<TVertex>
  {
    /// <summary>
    /// Endpoints are named by position only; the roles source and target are queried on the graph
    /// through IGraph.Source and Target.
    /// </summary>
    TVertex Vertex1 { get; }
    TVertex Vertex2 { get; }
  }

  /// <summary>
  /// The basic graph concept.
  /// </summary>
  public interface IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// The three flags describe what the graph permits, and every other graph interface inherits
    /// them.
    /// </summary>
    bool IsDirected { get; }
    bool AllowSelfLoops { get; }
    bool AllowParallelEdges { get; }
    TVertex Source(TEdge e);
    TVertex Target(TEdge e);
    /// <summary>
    /// Opposite takes an edge together with one of its vertices.
    /// </summary>
    TVertex Opposite(TEdge e, TVertex v);
  }

  /// <summary>
  /// Used as a constraint by the identifiable edge and vertex factories below.
  /// </summary>
  public interface IIdentifiable
  {
    string ID { get; }
  }

  /// <summary>
  /// TEdge must implement IIdentifiable, so created edges expose an ID; CreateEdge takes that
  /// string alongside source and target.
  /// </summary>
  public interface IIdentifiableEdgeFactory<TVertex, TEdge>
    where TEdge : IIdentifiable, IEdge<TVertex>
  {
    TEdge CreateEdge(TVertex source, TVertex target, string id);
  }

  public interface IIdentifiableVertexFactory<TVertex>
    where TVertex : IIdentifiable
  {
    /// <summary>
    /// Interface form of the IdentifiableVertexFactory delegate; TVertex must implement
    /// IIdentifiable.
    /// </summary>
    TVertex CreateVertex(string id);
  }

  public interface IIndexable
  {
    int Index { get; }
  }

  /// <summary>
  /// A directed graph with an embedding of its edges.
  /// </summary>
  public interface IMappedGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Embedding queries; each returns a neighbouring edge, either in the out-edge order around v
    /// or along a face cycle.
    /// </summary>
    TEdge Reversal(TEdge e);
    TEdge OutEdgeSuccessor(TVertex v, TEdge e);
    TEdge OutEdgePredecessor(TVertex v, TEdge e);
    TEdge FaceCycleSuccessor(TEdge e);
    TEdge FaceCyclePredecessor(TEdge e);
  }

  /// <summary>
  /// Joins adjacency reads with edge mutation and adds removals scoped to one vertex; the If
  /// methods take an IEdgePredicate object, not the EdgePredicate delegate.
  /// </summary>
  public interface IMutableAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    void ClearAdjEdges(TVertex v);
    int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
  }

  /// <summary>
  /// Inherits IDirectedAdjacencyListGraph along two paths, through the bidirectional view and
  /// through the mutable directed one.
  /// </summary>
  public interface IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge> : IBidirectionalAdjacencyListGraph<TVertex, TEdge>, IMutableDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    void ClearEdges(TVertex v);
    void ClearInEdges(TVertex v);
    int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
  }

  public interface IMutableDirectedAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, IMutableAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Overloads the inherited AddEdge(TEdge) with a reversed flag.
    /// </summary>
    bool AddEdge(TEdge e, bool reversed);
    void ClearOutEdges(TVertex v);
    int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
  }

  public interface IMutableEdgeListGraph<TVertex, TEdge> : IEdgeListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Graph-wide counterpart of the per-vertex If removals.
    /// </summary>
    int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred);
  }

  /// <summary>
  /// Joins edge and vertex mutation; Clear is declared only here.
  /// </summary>
  public interface IMutableGraph<TVertex, TEdge> : IEdgeMutableGraph<TVertex, TEdge>, IVertexMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    void Clear();
  }

  public interface IMutableUndirectedAdjacencyListGraph<TVertex, TEdge> : IUndirectedAdjacencyListGraph<TVertex, TEdge>, IMutableAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Per-vertex removals for undirected edges, mirroring the in and out variants.
    /// </summary>
    void ClearUEdges(TVertex v);
    int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
  }

  public interface IMutableVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IVertexMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Graph-wide vertex removal by predicate, returning an int.
    /// </summary>
    int RemoveVertexIf(IVertexPredicate<TVertex> pred);
  }

  public interface ISortableAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Sort methods take an IComparer and return the edges as an IEnumerable.
    /// </summary>
    IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp);
  }

  public interface ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge> : IBidirectionalAdjacencyListGraph<TVertex, TEdge>, ISortableDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp);
  }

  public interface ISortableDirectedAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, ISortableAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp);
  }

  public interface ISortableEdgeListGraph<TVertex, TEdge> : IEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp);
  }

  public interface ISortableUndirectedAdjacencyListGraph<TVertex, TEdge> : IUndirectedAdjacencyListGraph<TVertex, TEdge>, ISortableAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp);
  }

  public interface ISortableVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Same pattern applied to the vertex list.
    /// </summary>
    IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp);
  }

  /// <summary>
  /// An object carrying a tag.
  /// </summary>
  public interface ITagged<TTag>
  {
    /// <summary>
    /// TagChanged is a plain EventHandler, so handlers receive no typed tag value.
    /// </summary>
    TTag Tag { get; set; }
    event EventHandler TagChanged;
  }

  public interface IUndirectedAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Undirected-edge queries, parallel to the Out and In families.
    /// </summary>
    int UDegree(TVertex v);
    bool IsUEdgesEmpty(TVertex v);
    IEnumerable<TEdge> UEdges(TVertex v);
    IEnumerable<TEdge> UEdges(TVertex u, TVertex v);
  }

  public interface IVertexFactory<TVertex>
  {
    /// <summary>
    /// Parameterless interface form of the VertexFactory delegate.
    /// </summary>
    TVertex CreateVertex();
  }

  /// <summary>
  /// A graph that provides the list of its vertices.
  /// </summary>
  public interface IVertexListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Whole-graph vertex access.
    /// </summary>
    int VertexCount { get; }
    bool IsVerticesEmpty { get; }
    IEnumerable<TVertex> Vertices { get; }
    bool ContainsVertex(TVertex v);
  }

  /// <summary>
  /// A graph whose vertices can be added and removed.
  /// </summary>
  public interface IVertexMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Vertex mutation mirrors IEdgeMutableGraph, with VertexAction events receiving the vertex
    /// alone.
    /// </summary>
    event VertexAction<TVertex> VertexAdded;
    bool AddVertex(TVertex v);
    int AddVertices(IEnumerable<TVertex> vertices);
    event VertexAction<TVertex> VertexRemoved;
    bool RemoveVertex(TVertex v);
    int RemoveVertices(IEnumerable<TVertex> vertices);
  }
}
