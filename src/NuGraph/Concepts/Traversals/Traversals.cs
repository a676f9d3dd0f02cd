#region Using Directives

using System;

#endregion

namespace i2.Notebook.NuGraph.Concepts.Traversals
{
  /// <summary>
  /// A graph that lists both its vertices and its edges.
  /// </summary>
  public interface IVertexAndEdgeListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// An undirected graph that lists its vertices.
  /// </summary>
  public interface IUndirectedVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// An undirected graph that lists its vertices and its edges.
  /// </summary>
  public interface IUndirectedVertexAndEdgeListGraph<TVertex, TEdge> : IUndirectedVertexListGraph<TVertex, TEdge>, IVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// A directed graph that lists its vertices.
  /// </summary>
  public interface IDirectedVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// A directed graph that lists its vertices and its edges.
  /// </summary>
  public interface IDirectedVertexAndEdgeListGraph<TVertex, TEdge> : IDirectedVertexListGraph<TVertex, TEdge>, IVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// A bidirectional graph that lists its vertices.
  /// </summary>
  public interface IBidirectionalVertexListGraph<TVertex, TEdge> : IDirectedVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// A bidirectional graph that lists its vertices and its edges.
  /// </summary>
  public interface IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge> : IBidirectionalVertexListGraph<TVertex, TEdge>, IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
  }
}
