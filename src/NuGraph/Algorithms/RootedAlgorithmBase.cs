using System;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms
{
    /// <summary>
    /// An algorithm that may start from a given root vertex. Without a root, each algorithm picks
    /// its own starting vertices.
    /// </summary>
    public abstract class RootedAlgorithmBase<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private bool mHasRootVertex;
        private TVertex mRootVertex;

        protected RootedAlgorithmBase(IComputationComponent host, TGraph visitedGraph)
            : base(host, visitedGraph)
        {
        }

        public bool TryGetRootVertex(out TVertex rootVertex)
        {
            rootVertex = this.mRootVertex;
            return this.mHasRootVertex;
        }

        public void SetRootVertex(TVertex rootVertex)
        {
            this.mRootVertex = rootVertex;
            this.mHasRootVertex = true;
        }

        /// <summary>
        /// Sets the root vertex, then computes.
        /// </summary>
        public void Compute(TVertex rootVertex)
        {
            this.SetRootVertex(rootVertex);
            this.Compute();
        }
    }
}
