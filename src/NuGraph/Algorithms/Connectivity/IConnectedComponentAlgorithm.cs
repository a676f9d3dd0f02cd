#region Using Directives

using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;

#endregion

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
  /// <summary>
  /// An algorithm that uses connected components in its computation.
  /// </summary>
  /// <typeparam name="TVertex">Type of the vertices.</typeparam>
  /// <typeparam name="TEdge">Type of the edges.</typeparam>
  public interface IConnectedComponentAlgorithm<TGraph, TVertex, TEdge> : IAlgorithm<TGraph, TVertex, TEdge>
    where TGraph : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// The number of connected components.
    /// </summary>
    int ComponentCount { get; }

    /// <summary>
    /// Dictionary mapping each vertex of the graph
    /// to a component number.
    /// </summary>
    IDictionary<TVertex, Int32> Components { get; }
  }
}
