#region Using Directives

using System;

using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;

#endregion

namespace i2.Notebook.NuGraph.Layout.Algorithms
{
  /// <summary>
  /// An algorithm that computes positions for the vertices and points
  /// of a graph edges.
  /// </summary>
  /// <typeparam name="TGraph">The graph type to operate on.</typeparam>
  /// <typeparam name="TVertex">Type of the vertex.</typeparam>
  /// <typeparam name="TEdge">Type of the edge.</typeparam>
  public interface ILayoutAlgorithm<TGraph, TVertex, TEdge>
    : i2.Notebook.NuGraph.Algorithms.IAlgorithm<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Occurs when an iteration of the algorithm is complete.
    /// </summary>
    event EventHandler IterationEnded;

    /// <summary>
    /// The layout object.
    /// </summary>
    Layout<TVertex, TEdge> Layout { get; }
  }
}
