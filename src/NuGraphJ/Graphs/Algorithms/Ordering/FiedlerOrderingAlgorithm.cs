using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Ordering
{
    /// <summary>
    /// Order vertices by the Fiedler vector (the eigenvector corresponding to the 
    /// smallest non-zero eigenvalue of the Laplacian matrix).
    /// 
    /// NOTE: Standard usage allows notification during execution, but this 
    /// notification is tailored for ArpackSharp and isn't particularly useful here.
    /// It would be simple to modify this algorithm and split it into multiple, 
    /// individually notifiable, steps.  This would need to call ARPACK sequentially 
    /// using its 'find set of eigenvalues' mode while the matrix operator callback 
    /// fires, but only notify for each eigenvalue found (so that the user might 
    /// monitor progress afterwards).  We'll leave this as is for the time being.
    /// </summary>
    public sealed class FiedlerOrderingAlgorithm<TGraph, TVertex, TEdge> : OrderingAlgorithmBase<TGraph, TVertex, TEdge> where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
    {
        private readonly bool mNormalisedLaplacian;

        public bool NormalisedLaplacian
        {
            get { return mNormalisedLaplacian; }
        }

        public FiedlerOrderingAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, bool normalisedLaplacian)
        : this(visitedGraph, edgeWeight, normalisedLaplacian, NgCancellationToken.None)
        {
        }

        public FiedlerOrderingAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight,
            bool normalisedLaplacian, NgCancellationToken cancelToken)
            : base(visitedGraph, edgeWeight, cancelToken)
        {
            mNormalisedLaplacian = normalisedLaplacian;
        }

        protected override void InternalCompute()
        {
            // With two or fewer vertices the order stays as the graph enumerates it.
            if ((VisitedGraph.VertexCount > 2))
                DoFiedlerOrdering();
        }

        private void DoFiedlerOrdering()
        {
            // At most six eigenvectors, and never more than n-1, which the eigen-solver setup
            // requires; e.g. 4 vertices give 3.
            int eigenValueCount = Math.Min(6, VisitedGraph.VertexCount - 1);
            // A null vertex index makes the eigen-solver build its own indexer.
            var alg = new LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph, EdgeWeight, null, 
                mNormalisedLaplacian, eigenValueCount);
            alg.Compute();
            // If the solver fails, the vertex order is left unchanged.
            if (alg.CompletedSuccessfully == true)
            {
                Func<TVertex, TVertex, int> comparison =
                    ((v1, v2) =>
                        {
                            List<double> evc1 = alg.GetEigenVectorComponents(v1);
                            List<double> evc2 = alg.GetEigenVectorComponents(v2);
                            const double eps = 1e-6;
                            int c = 0;
                            // Starts at 1 to skip eigenvector 0, the one for the smallest
                            // eigenvalue, so the Fiedler vector decides first and later
                            // eigenvectors only break ties.
                            for (int i = 1; (i < alg.EigenValueCount) && (c == 0); i++)
                            {
                                double diff = evc1[i] - evc2[i];
                                // Components within 1e-6 count as equal so that numerical noise
                                // does not decide the order; the comparison is then not strictly
                                // transitive.
                                if (!(Math.Abs(diff) < eps))
                                    c = (diff < 0) ? 1 : -1;
                            }
                            return c;
                        } );
                var comparer = new NgFunctionalComparer<TVertex>(comparison);
                ApplyVertexOrdering(comparer);
            }
        }
    }
}
