/*
 * Maps each vertex a tree-building traversal reaches to the tree edge that reached it, so
 * following the map back from any vertex retraces its path to the root. The root gets no entry.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Observers
{
	public sealed class VertexPredecessorRecorderObserver<TVertex, TEdge>
		: IObserver<ITreeBuilderAlgorithm<TVertex, TEdge>>
		where TEdge : IEdge<TVertex>
	{
		private readonly Dictionary<TVertex, TEdge> vertexPredecessors;

		public VertexPredecessorRecorderObserver()
			: this(new Dictionary<TVertex, TEdge>())
		{
		}

		public VertexPredecessorRecorderObserver(Dictionary<TVertex, TEdge> vertexPredecessors)
		{
			if (vertexPredecessors == null)
			{
				throw new ArgumentNullException("vertexPredecessors");
			}

			this.vertexPredecessors = vertexPredecessors;
		}

		public IDictionary<TVertex, TEdge> VertexPredecessors
		{
			get
			{
				return this.vertexPredecessors;
			}
		}

		public IDisposable Attach(ITreeBuilderAlgorithm<TVertex, TEdge> algorithm)
		{
			algorithm.TreeEdge += this.TreeEdge;
			return new DisposableAction(() => algorithm.TreeEdge -= this.TreeEdge);
		}

		private void TreeEdge(TVertex s, TEdge e)
		{
			// Opposite takes the far end relative to the reporting vertex, so an undirected edge
			// stored either way round is keyed by its newly reached end.
			TVertex v = e.Opposite(s);
			this.vertexPredecessors[v] = e;
		}
	}
}
