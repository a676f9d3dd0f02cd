/*
 * Orders vertices spectrally by asking LaplacianEigenvectorAlgorithm for the eigenvectors of the
 * smallest Laplacian eigenvalues. Vertices are then sorted lexicographically by their components,
 * starting from the second eigenvector. With at most two vertices, or when the eigen solve fails,
 * the order stays as the graph enumerates it.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Algorithms.Services;

namespace i2.Notebook.NuGraph.Algorithms.Ordering
{
	public sealed class FiedlerOrderingAlgorithm<TGraph, TVertex, TEdge>
		: OrderingAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly bool mNormalisedLaplacian;

		public bool NormalisedLaplacian
		{
			get { return this.mNormalisedLaplacian; }
		}

		public FiedlerOrderingAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, bool normalisedLaplacian)
		: this(null, visitedGraph, edgeWeight, normalisedLaplacian) { }

		public FiedlerOrderingAlgorithm(IComputationComponent host, TGraph visitedGraph, Func<TEdge, double> edgeWeight, bool normalisedLaplacian)
			: base(host, visitedGraph, edgeWeight)
		{
			this.mNormalisedLaplacian = normalisedLaplacian;
		}

		protected override void InternalCompute()
		{
			if (this.VisitedGraph.VertexCount > 2)
				this.DoFiedlerOrdering();
		}

		private void DoFiedlerOrdering()
		{
			// Up to six eigenpairs but at most VertexCount - 1, so a 4-vertex graph asks for 3.
			int eigenValueCount = Math.Min(6, this.VisitedGraph.VertexCount - 1);

			LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge> algLaplacian
				= new LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge>(
					this.VisitedGraph, this.EdgeWeight, null, this.mNormalisedLaplacian, eigenValueCount);

			algLaplacian.Compute();

			if (algLaplacian.CompletedSuccessfully)
			{
				Func<TVertex, TVertex, int> c = (v1, v2) =>
				{
					List<Double> c1 = algLaplacian.GetEigenVectorComponents(v1);
					List<Double> c2 = algLaplacian.GetEigenVectorComponents(v2);

					int order = 0;

					// Index 0, the smallest eigenvalue's vector, is skipped, and later vectors
					// only break ties. Differences under 1e-6 count as equal. Larger components
					// sort first: c1[1]=0.3 and c2[1]=0.1 give diff 0.2 and order -1, so v1
					// precedes v2.
					for (int k = 1; k < algLaplacian.EigenValueCount && order == 0; k++)
					{
						double diff = c1[k] - c2[k];
						if (!(Math.Abs(diff) < 1e-6))
							order = diff < 0 ? 1 : -1;
					}
					return order;
				};

				FunctionalComparer<TVertex> vertexComparer = new FunctionalComparer<TVertex>(c);

				this.ApplyVertexOrdering(vertexComparer);
			}
		}
	}
}
