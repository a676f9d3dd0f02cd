using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts.Collections;
namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Represents a first-in, first-out collection of objects.
	/// </summary>
	/// <typeparam name="TItem">Specifies the type of elements in the queue.</typeparam>
	public sealed class Queue<TItem> : System.Collections.Generic.Queue<TItem>, IQueue<TItem>
	{
		/// <summary>
		/// Initializes a new instance of the Queue class.
		/// </summary>
		public Queue() { }

		/// <summary>
		/// Determines whether a value is in the queue.
		/// </summary>
		/// <param name="a">The item to locate in the queue.</param>
		/// <returns>true if item is found in the queue; otherwise, false.</returns>
		bool IQueue<TItem>.Contains(TItem a) { return base.Contains(a); }

		/// <summary>
		/// Adds an object to the end of the queue.
		/// </summary>
		/// <param name="a">The object to add to the queue.</param>
		void IQueue<TItem>.Enqueue(TItem a) { base.Enqueue(a); }

		/// <summary>
		/// Removes and returns the object at the beginning of the queue.
		/// </summary>
		/// <returns>The object that is removed from the beginning of the queue.</returns>
		TItem IQueue<TItem>.Dequeue() { return base.Dequeue(); }

		/// <summary>
		/// Returns the object at the beginning of the queue without removing it.
		/// </summary>
		/// <returns>The object at the beginning of the queue.</returns>
		TItem IQueue<TItem>.Peek() { return base.Peek(); }

		/// <summary>
		/// Copies the queue to a new array.
		/// </summary>
		/// <returns>A new array containing copies of the elements of the queue.</returns>
		TItem[] IQueue<TItem>.ToArray() { return base.ToArray(); }
	}
}
