/*
 * Keeps vertices in a min-first heap keyed by each vertex's distance, so Dequeue returns the
 * vertex whose distance was smallest when it was enqueued or last updated. The distances function
 * is read only at Enqueue, at Update, and when the constructors pre-create cells. The queue never
 * re-reads it on its own, so a caller that lowers a distance must call Update for the order to
 * change. The cells dictionary maps each vertex to its heap cell, so Update and Contains can find
 * it without searching the heap.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Priority queue represented via a Fibonacci heap. Removes vertex with the minimum distance.
	/// </summary>
	/// <typeparam name="TVertex">The type of the vertexes.</typeparam>
	/// <typeparam name="TDistance">The type of the distances in the heap.</typeparam>
	public sealed class FibonacciQueue<TVertex, TDistance> : IPriorityQueue<TVertex>
	{
		/// <summary>
		/// Heap built with HeapDirection.Increasing and the given comparison; Count, Peek, Dequeue
		/// and ToArray all read it directly.
		/// </summary>
		readonly FibonacciHeap<TDistance, TVertex> heap;
		/// <summary>
		/// Holds one entry per vertex ever pre-created or enqueued. This class never removes
		/// entries, so Contains relies on each cell's Removed flag rather than on the key being
		/// present.
		/// </summary>
		readonly Dictionary<TVertex, FibonacciHeapCell<TDistance, TVertex>> cells;
		readonly Func<TVertex, TDistance> distances;

		/// <summary>
		/// Initializes a new instance of the <see cref="FibonacciQueue{TVertex, TDistance}"/> class.
		/// </summary>
		/// <param name="distances">Indexer that returns current distances from source for vertices.</param>
		public FibonacciQueue(Func<TVertex, TDistance> distances)
			: this(0, null, distances, Comparer<TDistance>.Default.Compare) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FibonacciQueue{TVertex, TDistance}"/> class.
		/// </summary>
		/// <param name="valueCount">Number of vertices.</param>
		/// <param name="values">Vertices to create.</param>
		/// <param name="distances">Indexer that returns current distances from source for vertices.</param>
		public FibonacciQueue(int valueCount, IEnumerable<TVertex> values, Func<TVertex, TDistance> distances)
			: this(valueCount, values, distances, Comparer<TDistance>.Default.Compare) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FibonacciQueue{TVertex, TDistance}"/> class.
		/// </summary>
		/// <param name="valueCount">Number of vertices.</param>
		/// <param name="values">Vertices to create.</param>
		/// <param name="distances">Indexer that returns current distances from source for vertices.</param>
		/// <param name="distanceComparison">The comparison that returns whether a distance is less than, equal to or greater than another distance. Used for heap ordering.</param>
		public FibonacciQueue(int valueCount, IEnumerable<TVertex> values, Func<TVertex, TDistance> distances, Comparison<TDistance> distanceComparison)
		{
			this.distances = distances;
			cells = new Dictionary<TVertex, FibonacciHeapCell<TDistance, TVertex>>(valueCount);
			// values is enumerated only when valueCount is positive, so passing 0 with a null
			// sequence is accepted; a duplicate vertex makes Add throw.
			if (valueCount > 0)
			{
				foreach (var v in values)
				{
					// Pre-created cells are marked Removed and are not put into the heap, so
					// Contains reports false and Count stays 0 until the vertex is enqueued.
					cells.Add(v, new FibonacciHeapCell<TDistance, TVertex>()
					{
						Priority = this.distances(v),
						Value = v,
						Removed = true,
					});
				}
			}
			heap = new FibonacciHeap<TDistance, TVertex>(HeapDirection.Increasing, distanceComparison);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FibonacciQueue{TVertex, TDistance}"/> class.
		/// </summary>
		/// <param name="values">Priority map of vertices and distances.</param>
		/// <param name="distanceComparison">The comparison that returns whether a distance is less than, equal to or greater than another distance. Used for heap ordering.</param>
		public FibonacciQueue(Dictionary<TVertex, TDistance> values, Comparison<TDistance> distanceComparison)
		{
			// Later Enqueue and Update calls read distances through an indexer over this same
			// dictionary, so a value changed in it is seen on the next such call.
			this.distances = CollectionUtilities.GetIndexer(values);
			cells = new Dictionary<TVertex, FibonacciHeapCell<TDistance, TVertex>>(values.Count);
			foreach (var v in values)
			{
				cells.Add(v.Key, new FibonacciHeapCell<TDistance, TVertex>()
				{
					Priority = v.Value,
					Value = v.Key,
					Removed = true,
				});
			}
			heap = new FibonacciHeap<TDistance, TVertex>(HeapDirection.Increasing, distanceComparison);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="FibonacciQueue{TVertex, TDistance}"/> class.
		/// </summary>
		/// <param name="values">Priority map of vertices and distances.</param>
		public FibonacciQueue(Dictionary<TVertex, TDistance> values)
			: this(values, Comparer<TDistance>.Default.Compare) { }

		#region IPriorityQueue<TVertex> Members

		/// <summary>
		/// Gets the number of vertices in the queue.
		/// </summary>
		/// <value>The number of vertices in the queue.</value>
		public int Count
		{
			// Counts heap entries only; pre-created cells in the cells dictionary are not
			// included.
			get { return heap.Count; }
		}

		/// <summary>
		/// Determines whether the queue contains a specific value.
		/// </summary>
		/// <param name="value">The object to locate in the queue.</param>
		/// <returns>true if value is found in the queue; otherwise, false.</returns>
		public bool Contains(TVertex value)
		{
			FibonacciHeapCell<TDistance, TVertex> cell;
			return cells.TryGetValue(value, out cell) && !cell.Removed;
		}

		/// <summary>
		/// Updates the specified vertex in the queue.
		/// </summary>
		/// <param name="v">The vertex.</param>
		public void Update(TVertex v)
		{
			// cells[v] throws KeyNotFoundException for a vertex that was never pre-created or
			// enqueued. The new key is read from distances at this moment.
			heap.ChangeKey(cells[v], distances(v));
		}

		/// <summary>
		/// Adds an object to the end of the queue.
		/// </summary>
		/// <param name="value">The object to add to the queue.</param>
		public void Enqueue(TVertex value)
		{
			// The cell returned by the heap replaces any pre-created cell for the vertex, so later
			// Update and Contains calls work on the cell that is actually in the heap.
			cells[value] = heap.Enqueue(distances(value), value);
		}

		/// <summary>
		/// Removes and returns the object at the beginning of the queue.
		/// </summary>
		/// <returns>The object that is removed from the beginning of the queue.</returns>
		public TVertex Dequeue()
		{
			// Top is captured before the heap removes it, so the removed vertex can still be
			// returned.
			var result = heap.Top;
			heap.Dequeue();
			return result.Value;
		}

		/// <summary>
		/// Returns the object at the beginning of the queue without removing it.
		/// </summary>
		/// <returns>The object at the beginning of the queue.</returns>
		public TVertex Peek()
		{
			return heap.Top.Value;
		}

		/// <summary>
		/// Copies the queue to a new array.
		/// </summary>
		/// <returns>A new array containing copies of the elements of the queue.</returns>
		public TVertex[] ToArray()
		{
			var result = new TVertex[heap.Count];
			int i = 0;
			// Fills the array in the order the heap enumerates its cells.
			foreach (var item in heap)
				result[i++] = item.Value;
			return result;
		}

		#endregion
	}
}
