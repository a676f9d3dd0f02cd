#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using i2.Notebook.NuGraph.Concepts;

#endregion

namespace i2.Notebook.NuGraph.Algorithms
{
  /// <summary>
  /// Lifecycle values of a computation. PendingAbortion lies between Running and Aborted, because
  /// an abort request only takes effect at the algorithm's next check.
  /// </summary>
  public enum ComputationState
  {
    /// <summary>
    /// The operation is not running.
    /// </summary>
    NotRunning = 0,

    /// <summary>
    /// The operation is currently
    /// running.
    /// </summary>
    Running = 1,

    /// <summary>
    /// A call to abort the operation was
    /// issued but the algorithm has not
    /// terminated yet. 
    /// </summary>
    PendingAbortion = 2,

    /// <summary>
    /// The operation has finished.
    /// </summary>
    Finished = 3,

    /// <summary>
    /// The operation has aborted.
    /// </summary>
    Aborted = 4
  }

  /// <summary>
  /// A specification for algorithm on a graph.
  /// </summary>
  /// <typeparam name="TVertex">Type of the graph's vertex.</typeparam>
  /// <typeparam name="TEdge">Type of the graph's edge.</typeparam>
  public interface IAlgorithm<TGraph, TVertex, TEdge> : IComputation
    where TGraph : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// The graph on which the algorithm runs.
    /// </summary>
    TGraph VisitedGraph { get; }
  }

  /// <summary>
  /// Shared lifecycle contract for algorithms. Compute runs synchronously, so Abort must be called
  /// from another thread and should coordinate through SyncRoot.
  /// </summary>
  public interface IComputation
  {
    /// <summary>
    /// The synchronization object.
    /// </summary>
    object SyncRoot { get; }

    /// <summary>
    /// An enumeration that represents the state of the computation.
    /// </summary>
    ComputationState State { get; }

    /// <summary>
    /// Compute a result. This operation is synchronously.
    /// </summary>
    void Compute();

    /// <summary>
    /// Aborts a computation at the next best opportunity.
    /// </summary>
    void Abort();

    /// <summary>
    /// Occurs when the state has changed.
    /// </summary>
    event EventHandler StateChanged;

    /// <summary>
    /// Occurs when the computation is starting.
    /// </summary>
    event EventHandler Started;

    /// <summary>
    /// Occurs when the computation has completed.
    /// </summary>
    event EventHandler Finished;

    /// <summary>
    /// Occurs when the computation was canceled.
    /// </summary>
    event EventHandler Aborted;
  }

  /// <summary>
  /// An algorithm that record's the distance of specific vertices.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  public interface IDistanceRecorderAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Occurs when a vertex is initialized with distances.
    /// </summary>
    event VertexAction<TVertex> InitializeVertex;

    /// <summary>
    /// Occurs when a vertex is discovered.
    /// </summary>
    event VertexAction<TVertex> DiscoverVertex;
  }

  /// <summary>
  /// An algorithm that uses different colors to describe the intermediate
  /// state of edges in the graph.
  /// </summary>
  /// <typeparam name="TVertex">The type of the vertices.</typeparam>
  /// <typeparam name="TEdge">The type of the edges.</typeparam>
  public interface IEdgeColorizerAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Gets a dictionary mapping each edge to a corresponding
    /// color.
    /// </summary>
    /// <remarks>
    /// The user should refrain from modifying the color objects,
    /// doing so can cause the algorithm to function incorrectly.
    /// </remarks>
    IDictionary<TEdge, GraphColor> EdgeColors { get; }
  }

  /// <summary>
  /// An algorithm that record's the predecessor of specific edges.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  public interface IEdgePredecessorRecorderAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Occurs when an edge is first encountered.
    /// </summary>
    event EdgeEdgeAction<TVertex, TEdge> DiscoverTreeEdge;

    /// <summary>
    /// Occurs when an edge has been exhausted of all branches.
    /// </summary>
    event EdgeAction<TVertex, TEdge> FinishEdge;
  }

  /// <summary>
  /// Reports each tree edge as it is found, together with the vertex it was reached from.
  /// </summary>
  public interface ITreeBuilderAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Occurs on a tree edge.
    /// </summary>
    event VertexEdgeAction<TVertex, TEdge> TreeEdge;
  }

  /// <summary>
  /// Vertex colors are queried one vertex at a time instead of exposed as a dictionary.
  /// Implementations must assign a color to every vertex.
  /// </summary>
  public interface IVertexColorizerAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Returns the color of the given vertex.
    /// </summary>
    /// <param name="v">The vertex to query.</param>
    /// <returns>The resulting color.</returns>
    /// <remarks>
    /// <para>The algorithm implementing this interface has to make sure
    /// that when the method returns, a valid color is provided for the
    /// given vertex. This means that the colorizer algorithm should
    /// explicitly assign colors to all vertices in the corresponding graph.
    /// </para>
    /// <para>This design was chosen over a collection of vertex colors
    /// (as it is using for edges), to save the user to traverse (potential)
    /// huge dictionaries of colors just to discover the color of a few vertices.
    /// </para>
    /// </remarks>
    GraphColor GetVertexColor(TVertex v);
  }

  /// <summary>
  /// An algorithm that recorded the predecessor of vertices.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  public interface IVertexPredecessorRecorderAlgorithm<TVertex, TEdge>
    : ITreeBuilderAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Occurs when a vertex is traversed.
    /// </summary>
    event VertexAction<TVertex> StartVertex;

    /// <summary>
    /// Occurs when a vertex is finished during traversal.
    /// </summary>
    event VertexAction<TVertex> FinishVertex;
  }

  /// <summary>
  /// A vertex time-stamping algorithm.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  public interface IVertexTimeStamperAlgorithm<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Raised when a vertex is first reached. Together with FinishVertex it brackets the vertex's
    /// active interval.
    /// </summary>
    event VertexAction<TVertex> DiscoverVertex;
    /// <summary>
    /// Raised after every descendant of the vertex has been finished, so it always follows that
    /// vertex's DiscoverVertex.
    /// </summary>
    event VertexAction<TVertex> FinishVertex;
  }

  /// <summary>
  /// A action that describes the progress in percentual status.
  /// </summary>
  /// <param name="percentComplete">Percentage of completion.</param>
  public delegate void ProgressAction(int percentComplete);
}
