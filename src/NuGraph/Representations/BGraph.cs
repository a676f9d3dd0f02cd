using System;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations
{
  /// <summary>
  /// A bidirectional graph: the directed graph of <see cref="BidirectionalGraph{TVertex, TEdge}"/>,
  /// also listed under the bidirectional vertex-and-edge-list and sortable interfaces.
  /// </summary>
  public class BGraph<TVertex, TEdge> : BidirectionalGraph<TVertex, TEdge>,
    ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
    IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// vertexCapacity is a size hint only; the vertex storage grows on demand.
    /// </summary>
    public BGraph(bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
      : base(allowSelfLoops, allowParallelEdges)
    {
    }
  }
}
