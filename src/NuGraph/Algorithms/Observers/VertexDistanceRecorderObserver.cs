/*
 * Records a distance from the tree's root for each vertex a tree-building traversal reaches, by
 * combining the parent's recorded distance with the tree edge's weight. Attach hooks the handler
 * to TreeEdge, and disposing the returned handle removes it. The distances dictionary is shared
 * with whoever passed it in.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;

namespace i2.Notebook.NuGraph.Algorithms.Observers
{
	public sealed class VertexDistanceRecorderObserver<TVertex, TEdge>
		: IObserver<ITreeBuilderAlgorithm<TVertex, TEdge>>
		where TEdge : IEdge<TVertex>
	{
		private readonly IDistanceRelaxer distanceRelaxer;
		private readonly Func<TEdge, double> edgeWeights;
		private readonly IDictionary<TVertex, double> distances;

		public VertexDistanceRecorderObserver(Func<TEdge, double> edgeWeights)
			: this(edgeWeights, DistanceRelaxers.EdgeShortestDistance, new Dictionary<TVertex, double>())
		{
		}

		public VertexDistanceRecorderObserver(Func<TEdge, double> edgeWeights, IDistanceRelaxer distanceRelaxer, IDictionary<TVertex, double> distances)
		{
			if (edgeWeights == null)
			{
				throw new ArgumentNullException("edgeWeights");
			}

			if (distanceRelaxer == null)
			{
				throw new ArgumentNullException("distanceRelaxer");
			}

			if (distances == null)
			{
				throw new ArgumentNullException("distances");
			}

			this.edgeWeights = edgeWeights;
			this.distanceRelaxer = distanceRelaxer;
			this.distances = distances;
		}

		public IDistanceRelaxer DistanceRelaxer
		{
			get
			{
				return this.distanceRelaxer;
			}
		}

		public Func<TEdge, double> EdgeWeights
		{
			get
			{
				return this.edgeWeights;
			}
		}

		public IDictionary<TVertex, double> Distances
		{
			get
			{
				return this.distances;
			}
		}

		public IDisposable Attach(ITreeBuilderAlgorithm<TVertex, TEdge> algorithm)
		{
			algorithm.TreeEdge += this.TreeEdge;
			return new DisposableAction(() => algorithm.TreeEdge -= this.TreeEdge);
		}

		/// <summary>
		/// The root never arrives as a tree edge's far end, so the first edge leaving it seeds it
		/// with the relaxer's InitialDistance. Suppose Combine were addition and InitialDistance
		/// were 0: root R with tree edges R-A of weight 2 and then A-B of weight 3 would give R=0,
		/// A=2, B=5. A later tree edge into a vertex that already has a value overwrites it.
		/// </summary>
		private void TreeEdge(TVertex source, TEdge edge)
		{
			TVertex v = edge.Opposite(source);
			double sourceDist;
			if (!this.distances.TryGetValue(source, out sourceDist))
			{
				sourceDist = this.distances[source] = this.distanceRelaxer.InitialDistance;
			}
			this.distances[v] = DistanceRelaxer.Combine(sourceDist, edgeWeights(edge));
		}
	}
}
