#region Using Directives

using System;
using i2.Notebook.NuGraph.Concepts.Collections;

#endregion

namespace i2.Notebook.NuGraph.Concepts
{
  /// <summary>
  /// A predicate on the edges of a graph.
  /// </summary>
  public interface IEdgePredicate<TVertex, TEdge> : IPredicate<TEdge>
    where TEdge : IEdge<TVertex>
  {
  }

  /// <summary>
  /// A predicate on the vertices of a graph.
  /// </summary>
  public interface IVertexPredicate<TVertex> : IPredicate<TVertex>
  {
  }
}
