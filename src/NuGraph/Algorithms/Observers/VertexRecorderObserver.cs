/*
 * Appends each vertex to a list as a time-stamping traversal fires DiscoverVertex, giving the
 * discovery order. Attach subscribes, and disposing its result unsubscribes.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Observers
{
	public sealed class VertexRecorderObserver<TVertex, TEdge>
		: IObserver<IVertexTimeStamperAlgorithm<TVertex, TEdge>>
		where TEdge : IEdge<TVertex>
	{
		private IList<TVertex> vertices;

		public VertexRecorderObserver()
			: this(new List<TVertex>())
		{
		}

		public VertexRecorderObserver(IList<TVertex> vertices)
		{
			if (vertices == null)
			{
				throw new ArgumentNullException("vertices");
			}

			this.vertices = vertices;
		}

		/// <summary>
		/// Exposed as IEnumerable so readers cannot add through the property, though a
		/// caller-supplied list stays writable by its owner.
		/// </summary>
		public IEnumerable<TVertex> Vertices
		{
			get
			{
				return this.vertices;
			}
		}

		public IDisposable Attach(IVertexTimeStamperAlgorithm<TVertex, TEdge> algorithm)
		{
			algorithm.DiscoverVertex += this.DiscoverVertex;
			return new DisposableAction(() => { algorithm.DiscoverVertex -= this.DiscoverVertex; });
		}

		private void DiscoverVertex(TVertex vertex)
		{
			this.vertices.Add(vertex);
		}
	}
}
