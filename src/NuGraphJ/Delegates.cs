#region Using Directives

using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

#endregion

namespace i2.Notebook.NuGraphJ
{
  /// <summary>
  /// Attempts to compute a result. When it returns false, the value of result should not be used.
  /// </summary>
  public delegate bool NgTryFunc<T, TResult>(T arg, out TResult result);
  /// <summary>
  /// Two-argument form of the same try pattern.
  /// </summary>
  public delegate bool NgTryFunc<T1, T2, TResult>(T1 arg, T2 arg2, out TResult result);
  /// <summary>
  /// Three-argument form.
  /// </summary>
  public delegate bool NgTryFunc<T1, T2, T3, TResult>(T1 arg, T2 arg2, T3 arg3, out TResult result);
  /// <summary>
  /// Four-argument form.
  /// </summary>
  public delegate bool NgTryFunc<T1, T2, T3, T4, TResult>(T1 arg, T2 arg2, T3 arg3, T4 arg4, out TResult result);

  /// <summary>
  /// A predicate (For Java support).
  /// </summary>
  /// <typeparam name="TItem"></typeparam>
  public interface INgPredicate<TItem>
  {
    /// <summary>
    /// Performs a test on the given item and returns true or false depending on
    /// whether the item passed the test.
    /// </summary>
    /// <param name="item">Item to test.</param>
    /// <returns>True if the item passed the test; false otherwise.</returns>
    Boolean Test(TItem item);
  }

  /// <summary>
  /// An object that carries a string identifier.
  /// </summary>
  public interface INgIdentifiable
  {
    /// <summary>
    /// The object's identifier.
    /// </summary>
    String ID { get; }
  }

  /// <summary>
  /// An object that carries an integer sequence number.
  /// </summary>
  public interface INgSequenced
  {
    /// <summary>
    /// The object's sequence number.
    /// </summary>
    Int32 SeqId { get; }
  }
}

namespace i2.Notebook.NuGraphJ.Collections
{
  /// <summary>
  /// A simple bucket function interface.
  /// </summary>
  /// <typeparam name="TKey">The type of the key.</typeparam>
  /// <param name="key">The input key.</param>
  /// <returns>The computed bucket.</returns>
  /// <remarks>
  /// For any two keys x, y the following should hold:
  /// 
  /// - If x equals y then also f(x) equals f(y), where equals
  /// denotes equality in the mathematical sense.
  /// - If x no equal y than f(x) != f(y)
  /// 
  /// with high probability.
  /// </remarks>
  public interface INgBucketFunction<TKey>
  {
    /// <summary>
    /// Calculate the bucket number for the given key. Requirements
    /// as mentioned above.
    /// </summary>
    /// <param name="key">Any object.</param>
    /// <returns>A value between 0 and M - 1, where M is the total number of buckets.</returns>
    Int32 GetBucket(TKey key);
  }

  /// <summary>
  /// A navigable sequence that mirrors ICursor. Cyclic variants wrap from Last to First and from
  /// First to Last.
  /// </summary>
  public interface INgCursor<TItem> : System.Collections.Generic.IEnumerable<TItem>
  {
    /// <summary>
    /// Number of items; it is 0 exactly when IsEmpty is true.
    /// </summary>
    int Count { get; }
    bool IsEmpty { get; }
    Boolean Contains(TItem item);
    TItem First { get; }
    TItem Last { get; }
    /// <summary>
    /// Successor of item. What is returned past Last is left to the implementation.
    /// </summary>
    TItem Succ(TItem item);
    TItem Pred(TItem item);
    TItem CyclicSucc(TItem item);
    TItem CyclicPred(TItem item);
    /// <summary>
    /// The same items in reverse order.
    /// </summary>
    System.Collections.Generic.IEnumerable<TItem> Reversed { get; }
  }

  /// <summary>
  /// Represents an aggregation of disjoint subsets.
  /// </summary>
  public interface INgDisjointSet<TItem>
  {
    /// <summary>
    /// Represents the number of disjoint sets.
    /// </summary>
    Int32 SetCount { get; }

    /// <summary>
    /// Represents the sum of items stored over all disjoint sets.
    /// </summary>
    Int32 ElementCount { get; }

    /// <summary>
    /// Creates a new set containing the given value.
    /// </summary>
    /// <param name="value">The value to store in the new set.</param>
    void MakeSet(TItem value);

    /// <summary>
    /// Finds the set the given value is conained in.
    /// </summary>
    /// <param name="value">The value to find.</param>
    /// <returns>The set the value is contained in.</returns>
    /// <exception cref="System.ArgumentException">Throws an exception if
    /// the value is not contained in any set.</exception>
    TItem FindSet(TItem value);

    /// <summary>
    /// Checks whether the given values are in the same set.
    /// </summary>
    /// <param name="left">First value.</param>
    /// <param name="right">Second value.</param>
    /// <returns>True if both values are contained in the same set; false otherwise.</returns>
    /// <exception cref="System.ArgumentException">Throws an exception if
    /// either value was not contained in any set.</exception>
    Boolean AreInSameSet(TItem left, TItem right);

    /// <summary>
    /// Combines the sets of both given values.
    /// </summary>
    /// <param name="left">First value.</param>
    /// <param name="right">Second value.</param>
    /// <returns>True if both values are contained in the same set after the operation; false otherwise.</returns>
    /// <exception cref="System.ArgumentException">Throws an exception if
    /// either value was not contained in any set.</exception>
    Boolean Union(TItem left, TItem right);

    /// <summary>
    /// Checks wether the given value is contained in any of the sets.
    /// </summary>
    /// <param name="value">Value to check.</param>
    /// <returns>True if the value is contained in at least one of the sets; false otherwise.</returns>
    Boolean Contains(TItem value);
  }

  /// <summary>
  /// An updatable priority queue.
  /// </summary>
  /// <typeparam name="TItem">The type of items in the queue.</typeparam>
  public interface INgPriorityQueue<TItem> : INgQueue<TItem>
  {
    /// <summary>
    /// Notifies the queue that the priority of an item has changed.
    /// </summary>
    /// <param name="value">A changed value whose position needs to be updated.</param>
    void Update(TItem value);
  }

  /// <summary>
  /// A key-to-value map that mirrors IPropertyMap. TryGetValue reports a missing key by returning
  /// false.
  /// </summary>
  public interface INgPropertyMap<TKey, TValue>
  {
    void SetValue(TKey key, TValue value);
    TValue GetValue(TKey key);
    Boolean TryGetValue(TKey key, out TValue value);
    /// <summary>
    /// Indexer equivalent of GetValue and SetValue.
    /// </summary>
    TValue this[TKey key] { get; set; }
  }

  /// <summary>
  /// A first-in first-out structure.
  /// </summary>
  /// <typeparam name="TItem"></typeparam>
  public interface INgQueue<TItem>
  {
    /// <summary>
    /// Number of queued items.
    /// </summary>
    Int32 Count { get; }
    Boolean Contains(TItem value);
    void Enqueue(TItem value);
    /// <summary>
    /// Removes and returns the item at the front. Peek returns the same item without removing it.
    /// </summary>
    TItem Dequeue();
    TItem Peek();
    /// <summary>
    /// Unlike IQueue, this queue offers Clear and no ToArray.
    /// </summary>
    void Clear(); 
  }

  /// <summary>
  /// A last-in first-out structure.
  /// </summary>
  public interface INgStack<TItem>
  {
    Int32 Count { get; }
    Boolean Contains(TItem value);
    void Push(TItem value);
    /// <summary>
    /// Removes and returns the most recently pushed item. Peek returns the same item without
    /// removing it.
    /// </summary>
    TItem Pop();
    TItem Peek();
    /// <summary>
    /// Removes every item from the stack.
    /// </summary>
    void Clear();
  }
}

namespace i2.Notebook.NuGraphJ.Computations
{
  /// <summary>
  /// A action that describes the progress in percentual status.
  /// </summary>
  /// <param name="percentComplete">Percentage of completion.</param>
  public delegate void NgProgressAction(int percentComplete);

  /// <summary>
  /// Observers can be connected to a resource that they
  /// will be observing.
  /// </summary>
  /// <typeparam name="TAlgorithm">The type of the observer resource.</typeparam>
  public interface INgObserver<TAlgorithm>
  {
    /// <summary>
    /// Attaches a resource to the observer.
    /// </summary>
    /// <param name="algorithm">The algorithm to attach.</param>
    /// <returns>Disposing this object will detach the resource.</returns>
    System.IDisposable Attach(TAlgorithm algorithm);
  }

  /// <summary>
  /// Implements an computation interface.
  /// </summary>
  public interface INgComputation
  {
    /// <summary>
    /// Compute a result. This operation is synchronously.
    /// </summary>
    void Compute();
  }
}

namespace i2.Notebook.NuGraphJ.Graphs
{
  /// <summary>
  /// Traversal marking state. The default value 0 is White, meaning unvisited, and the numbers
  /// match the other GraphColor.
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
    where TGraph : IGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A action that takes a vertex as argument.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <param name="vertex"></param>
  public delegate void VertexAction<TVertex>(TVertex vertex);

  /// <summary>
  /// A action that takes an edge as argument.
  /// </summary> 
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  /// <param name="edge"></param>
  public delegate void EdgeAction<TVertex, TEdge>(TEdge edge)
      where TEdge : IEdge<TVertex>;

  /// <summary>
  /// A action that takes two edges as arguments.
  /// </summary>
  /// <typeparam name="TVertex"></typeparam>
  /// <typeparam name="TEdge"></typeparam>
  /// <param name="edge"></param>
  /// <param name="targetEdge"></param>
  public delegate void EdgeEdgeAction<TVertex, TEdge>(TEdge edge, TEdge targetEdge)
    where TEdge : IEdge<TVertex>;

  /// <summary>
  /// Maps an edge to a string identity. Distinct edges should never share a string.
  /// </summary>
  public delegate string EdgeIdentity<TVertex, TEdge>(TEdge edge)
    where TEdge : IEdge<TVertex>;
}
