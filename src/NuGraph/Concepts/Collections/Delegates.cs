using System;
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Concepts.Collections
{
  /// <summary>
  /// A simple bucket function interface.
  /// </summary>
  /// <typeparam name="TKey">The type of the key.</typeparam>
  /// <param name="key">The input key.</param>
  /// <returns>The computed bucket.</returns>
  /// <remarks>
  /// <para>The function should satisfy the following properties:</para>
  /// <para>For any two keys x, y the following should hold:</para>
  /// <list type="ordered">
  ///   <item>
  ///     <description>If x equals y then also f(x) equals f(y), where equals
  ///     denotes equality in the mathematical sense.</description>
  ///   </item>
  ///   <item>
  ///     <description>If x no equal y than f(x) != f(y)</description>
  ///   </item>
  /// </list>
  /// <para>with high probability.</para>
  /// </remarks>
  public interface IBucketFunction<TKey>
  {
    /// <summary>
    /// Calculate the bucket number for the given key.
    /// </summary>
    /// <param name="key">Any object.</param>
    /// <returns>A value between 0 and M - 1, where M is the total number of buckets.</returns>
    Int32 GetBucket(TKey key);
  }

  /// <summary>
  /// A collection that can provide a copied enumeration, but does not
  /// guarantee a specific ordering of the elements.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public interface ICopyable<T> : ICountable<T>
  {
    /// <summary>
    /// Copies the elements of this instance to given array starting
    /// at the given index.
    /// </summary>
    void CopyTo(T[] array, int index);
  }

  /// <summary>
  /// A generic collection that supports the count property.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public interface ICountable<T> : IEnumerable<T>
  {
    /// <summary>
    /// The number of elements in this collection.
    /// </summary>
    int Count { get; }
  }

  /// <summary>
  /// A sequence that can be navigated from any item. Cyclic variants wrap around, so CyclicSucc of
  /// Last is First and CyclicPred of First is Last.
  /// </summary>
  public interface ICursor<TItem> : IEnumerable<TItem>
  {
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
    IEnumerable<TItem> Reversed { get; }
  }

  /// <summary>
  /// Represents an aggregation of disjoint subsets.
  /// </summary>
  public interface IDisjointSet<TItem>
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
  /// A simple predicate.
  /// </summary>
  /// <typeparam name="TItem"></typeparam>
  public interface IPredicate<TItem>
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
  /// An updatable priority queue.
  /// </summary>
  /// <typeparam name="TItem">The type of items in the queue.</typeparam>
  public interface IPriorityQueue<TItem> : IQueue<TItem>
  {
    /// <summary>
    /// Notifies the queue that the priority of an item has changed.
    /// </summary>
    /// <param name="value">A changed value whose position needs to be updated.</param>
    void Update(TItem value);
  }

  /// <summary>
  /// A mapping from keys to values. TryGetValue returns false for a missing key, so it can be used
  /// without knowing how GetValue handles one.
  /// </summary>
  public interface IPropertyMap<TKey, TValue>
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
  public interface IQueue<TItem>
  {
    /// <summary>
    /// Number of queued items. Peek and Dequeue on an empty queue depend on the implementation.
    /// </summary>
    int Count { get; }
    Boolean Contains(TItem value);
    void Enqueue(TItem value);
    /// <summary>
    /// Removes and returns the item at the front. Peek returns the same item without removing it.
    /// </summary>
    TItem Dequeue();
    TItem Peek();
    /// <summary>
    /// Returns a snapshot of the items in the queue.
    /// </summary>
    TItem[] ToArray();
  }
}
