/*
 * Base for graph algorithms that may start from a chosen root vertex. The root is optional: a
 * flag records whether one was set, since a default vertex value can be a real vertex.
 */
using System;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms
{
    /// <summary>
    /// A base class for graph algorithms that start from an optional root vertex.
    /// </summary>
    /// <typeparam name="TGraph">The type of graph visited by the algorithm.</typeparam>
    /// <typeparam name="TVertex">The vertex type of the visited graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the visited graph.</typeparam>
    public abstract class RootedAlgorithmBase<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private TVertex rootVertex;
        private bool hasRootVertex;

        protected RootedAlgorithmBase(TGraph visitedGraph, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
        }

        /// <summary>
        /// Gets the root vertex, if one was set.
        /// </summary>
        /// <returns>true if a root vertex was set; false otherwise.</returns>
        public bool TryGetRootVertex(out TVertex rootVertex)
        {
            rootVertex = this.rootVertex;
            return this.hasRootVertex;
        }

        /// <summary>
        /// Sets the vertex the next computation starts from.
        /// </summary>
        public void SetRootVertex(TVertex rootVertex)
        {
            if (rootVertex == null)
                throw new ArgumentNullException("rootVertex");
            this.rootVertex = rootVertex;
            this.hasRootVertex = true;
        }

        /// <summary>
        /// Sets the root vertex and runs the computation from it.
        /// </summary>
        public void Compute(TVertex rootVertex)
        {
            SetRootVertex(rootVertex);
            Compute();
        }
    }
}
