/*
 * Computes only out-coreness on a graph that exposes both edge directions. It writes the results
 * into the caller's dictionary. It runs DoUnweightedCompute when no edge-weight function is given
 * and DoWeightedCompute otherwise.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class DirectedKCoresAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {

        /// <summary>
        /// A null value selects the unweighted computation.
        /// </summary>
        private readonly Func<TEdge, double> mEdgeWeight;
        /// <summary>
        /// This caller-supplied dictionary receives each vertex's coreness, so the caller reads
        /// results through the same instance.
        /// </summary>
        private readonly IDictionary<TVertex, double> mVertexOutCoreness;

        public System.Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }
        public IDictionary<TVertex, double> VertexOutCoreness
        {
            get { return mVertexOutCoreness; }
        }

        /// <summary>
        /// Uses NgCancellationToken.None, so this run cannot be cancelled.
        /// </summary>
        public DirectedKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexOutCoreness)
            : this(visitedGraph, edgeWeight, vertexOutCoreness, NgCancellationToken.None) { }

        public DirectedKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexOutCoreness, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeight = edgeWeight;
            mVertexOutCoreness = vertexOutCoreness;
        }

        protected override void InternalCompute()
        {
            if (mEdgeWeight == null)
            {
                DoUnweightedCompute();
            }
            else
            {
                DoWeightedCompute();
            }
        }
    }
}
