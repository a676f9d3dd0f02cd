#region Using Directives

using System;

using i2.Notebook.NuGraph.Concepts;

#endregion

namespace i2.Notebook.NuGraph
{
  /// <summary>
  /// A parameterless action.
  /// </summary>
  public delegate void Action();

  /// <summary>
  /// An action that takes 2 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  public delegate void Action<T1, T2>(T1 value1, T2 value2);

  /// <summary>
  /// An action that takes 3 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <param name="value3">Value of the third parameter.</param>
  public delegate void Action<T1, T2, T3>(T1 value1, T2 value2, T3 value3);

  /// <summary>
  /// An action that takes 4 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="T4">Type of the fourth parameter.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <param name="value3">Value of the third parameter.</param>
  /// <param name="value4">Value of the fourth parameter.</param>
  public delegate void Action<T1, T2, T3, T4>(T1 value1, T2 value2, T3 value3, T4 value4);

  /// <summary>
  /// A function that takes no arguments.
  /// </summary>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<TResult>();

  /// <summary>
  /// A function that takes 1 argument.
  /// </summary>
  /// <typeparam name="T">Type of the first parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="value">Value of the first parameter.</param>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<T, TResult>(T value);

  /// <summary>
  /// A function that takes 2 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<T1, T2, TResult>(T1 value1, T2 value2);

  /// <summary>
  /// A function that takes 3 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <param name="value3">Value of the third parameter.</param>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<T1, T2, T3, TResult>(T1 value1, T2 value2, T3 value3);

  /// <summary>
  /// A function that takes 4 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="T4">Type of the fourth parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <param name="value3">Value of the third parameter.</param>
  /// <param name="value4">Value of the fourth parameter.</param>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 value1, T2 value2, T3 value3, T4 value4);

  /// <summary>
  /// A function that takes 5 arguments.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="T4">Type of the fourth parameter.</typeparam>
  /// <typeparam name="T5">Type of the fifth parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="value1">Value of the first parameter.</param>
  /// <param name="value2">Value of the second parameter.</param>
  /// <param name="value3">Value of the third parameter.</param>
  /// <param name="value4">Value of the fourth parameter.</param>
  /// <param name="value5">Value of the fifth parameter.</param>
  /// <returns>The return value of the function.</returns>
  public delegate TResult Func<T1, T2, T3, T4, T5, TResult>(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5);

  /// <summary>
  /// A vertex factory delegate.
  /// </summary>
  /// <typeparam name="TVertex">The type of the vertex.</typeparam>
  /// <returns>The created vertex.</returns>
  public delegate TVertex VertexFactory<TVertex>();

  /// <summary>
  /// A identifiable vertex factory delegate.
  /// </summary>
  /// <typeparam name="TVertex">The type of the vertex.</typeparam>
  /// <returns>The created vertex.</returns>
  public delegate TVertex IdentifiableVertexFactory<TVertex>(string id);

  /// <summary>
  /// An edge factory delegate.
  /// </summary>
  /// <typeparam name="TVertex">The type of the vertex.</typeparam>
  /// <typeparam name="TEdge">The type of the edge.</typeparam>
  /// <returns>The created edge.</returns>
  public delegate TEdge EdgeFactory<TVertex, TEdge>(TVertex source, TVertex target)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A identifiable edge factory delegate.
  /// </summary>
  /// <typeparam name="TVertex">The type of the vertex.</typeparam>
  /// <returns>The created edge.</returns>
  public delegate TEdge IdentifiableEdgeFactory<TVertex, TEdge>(TVertex source, TVertex target, string id)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A graph factory delegate.
  /// </summary>
  /// <typeparam name="TGraph">The type of the graph.</typeparam>
  /// <typeparam name="TVertex">The type of the vertex.</typeparam>
  /// <typeparam name="TEdge">The type of the edge.</typeparam>
  /// <returns>The created graph.</returns>
  public delegate TGraph GraphFactory<TGraph, TVertex, TEdge>()
    where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A try functional delegate.
  /// </summary>
  /// <typeparam name="T">Type of the first parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="arg">The input argument.</param>
  /// <param name="result">The result of the function.</param>
  /// <returns>True if the result was compute, false otherwise.</returns>
  public delegate bool TryFunc<T, TResult>(T arg, out TResult result);

  /// <summary>
  /// A try functional delegate.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="arg">The first input argument.</param>
  /// <param name="arg2">The second input argument.</param>
  /// <param name="result">The result of the function.</param>
  /// <returns>True if the result was compute, false otherwise.</returns>
  public delegate bool TryFunc<T1, T2, TResult>(T1 arg, T2 arg2, out TResult result);

  /// <summary>
  /// A try functional delegate.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="arg">The first input argument.</param>
  /// <param name="arg2">The second input argument.</param>
  /// <param name="arg3">The third input argument.</param>
  /// <param name="result">The result of the function.</param>
  /// <returns>True if the result was compute, false otherwise.</returns>
  public delegate bool TryFunc<T1, T2, T3, TResult>(T1 arg, T2 arg2, T3 arg3, out TResult result);

  /// <summary>
  /// A try functional delegate.
  /// </summary>
  /// <typeparam name="T1">Type of the first parameter.</typeparam>
  /// <typeparam name="T2">Type of the second parameter.</typeparam>
  /// <typeparam name="T3">Type of the third parameter.</typeparam>
  /// <typeparam name="T4">Type of the fourth parameter.</typeparam>
  /// <typeparam name="TResult">Type of the return value.</typeparam>
  /// <param name="arg">The first input argument.</param>
  /// <param name="arg2">The second input argument.</param>
  /// <param name="arg3">The third input argument.</param>
  /// <param name="arg4">The fourth input argument.</param>
  /// <param name="result">The result of the function.</param>
  /// <returns>True if the result was compute, false otherwise.</returns>
  public delegate bool TryFunc<T1, T2, T3, T4, TResult>(T1 arg, T2 arg2, T3 arg3, T4 arg4, out TResult result);

  /// <summary>
  /// Callback that receives a single vertex, used for vertex events such as discovery, finish,
  /// addition and removal.
  /// </summary>
  public delegate void VertexAction<TVertex>(TVertex vertex);

  /// <summary>
  /// Callback that receives a vertex and an edge, in that order. Tree-edge events pass the vertex
  /// the edge was reached from.
  /// </summary>
  public delegate void VertexEdgeAction<TVertex, TEdge>(TVertex sourceVertex, TEdge edge)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// Callback that receives a single edge. TVertex appears only in the constraint, so callers must
  /// always name it explicitly.
  /// </summary>
  public delegate void EdgeAction<TVertex, TEdge>(TEdge edge)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// Callback that receives two edges. Predecessor recorders use it to report an edge together with
  /// the edge it leads to.
  /// </summary>
  public delegate void EdgeEdgeAction<TVertex, TEdge>(TEdge edge, TEdge targetEdge)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// Maps a vertex to a string identity. Two vertices that must stay distinct should never map to
  /// the same string.
  /// </summary>
  public delegate string VertexIdentity<TVertex>(TVertex v);

  /// <summary>
  /// Maps an edge to a string identity, under the same uniqueness rule as vertex identities.
  /// </summary>
  public delegate string EdgeIdentity<TVertex, TEdge>(TEdge edge)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A vertex predicate that yields true when the given vertex satisfies
  /// a condition.
  /// </summary>
  /// <typeparam name="TVertex">The vertex type.</typeparam>
  /// <param name="v">The inspected vertex.</param>
  /// <returns>True if the vertex satisfies the condition; false otherwise.</returns>
  public delegate bool VertexPredicate<TVertex>(TVertex v);

  /// <summary>
  /// An edge predicate that yields true when the given edge satisfies
  /// a condition.
  /// </summary>
  /// <typeparam name="TVertex">The vertex type.</typeparam>
  /// <param name="e">The inspected edge.</param>
  /// <returns>True if the edge satisfies the condition; false otherwise.</returns>
  public delegate bool EdgePredicate<TVertex, TEdge>(TEdge e)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// Traversal marking state. The default value 0 is White, so a freshly zeroed color store reads
  /// as unvisited everywhere.
  /// </summary>
  public enum GraphColor
  {
    /// <summary>
    /// Not yet discovered.
    /// </summary>
    White = 0,
    /// <summary>
    /// Discovered but not finished.
    /// </summary>
    Gray = 1,
    /// <summary>
    /// Finished; a finished item is never revisited.
    /// </summary>
    Black = 2
  }
}
