/*
 * Appends every edge a tree-building traversal reports through TreeEdge to a list, which may be
 * caller-supplied, so the traversal's tree can be read once it finishes. Attach subscribes, and
 * the returned handle unsubscribes.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Observers
{
	public sealed class EdgeRecorderObserver<TVertex, TEdge>
		: IObserver<ITreeBuilderAlgorithm<TVertex, TEdge>>
		where TEdge : IEdge<TVertex>
	{
		private IList<TEdge> edges;

		public EdgeRecorderObserver()
			: this(new List<TEdge>())
		{
		}

		public EdgeRecorderObserver(IList<TEdge> edges)
		{
			if (edges == null)
			{
				throw new ArgumentNullException("edges");
			}

			this.edges = edges;
		}

		public IList<TEdge> Edges
		{
			get
			{
				return this.edges;
			}
		}

		public IDisposable Attach(ITreeBuilderAlgorithm<TVertex, TEdge> algorithm)
		{
			algorithm.TreeEdge += this.RecordEdge;
			// Disposing the handle removes the same handler, so the list stops growing but keeps
			// what it already holds.
			return new DisposableAction(() => algorithm.TreeEdge -= this.RecordEdge);
		}

		public void RecordEdge(TVertex sourceVertex, TEdge edge)
		{
			this.Edges.Add(edge);
		}
	}
}
