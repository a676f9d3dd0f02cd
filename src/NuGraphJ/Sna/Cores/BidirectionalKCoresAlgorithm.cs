/*
 * Computes out-coreness and in-coreness for a graph that exposes both edge directions. It writes
 * the results into the two dictionaries the caller supplies. InternalCompute chooses between
 * DoUnweightedCompute and DoWeightedCompute depending on whether an edge-weight function was
 * given. The two progress handlers rescale the progress of each direction's run onto a single
 * 0–100 scale. When both dictionaries are present, the out run fills the first half and the in run
 * the second.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class BidirectionalKCoresAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {

        /// <summary>
        /// A null value selects the unweighted computation.
        /// </summary>
        private readonly Func<TEdge, double> mEdgeWeight;
        private readonly IDictionary<TVertex, double> mVertexOutCoreness;
        private readonly IDictionary<TVertex, double> mVertexInCoreness;

        public System.Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }
        public IDictionary<TVertex, double> VertexOutCoreness
        {
            get { return mVertexOutCoreness; }
        }
        public IDictionary<TVertex, double> VertexInCoreness
        {
            get { return mVertexInCoreness; }
        }

        /// <summary>
        /// Uses NgCancellationToken.None, so this run cannot be cancelled.
        /// </summary>
        public BidirectionalKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexOutCoreness, IDictionary<TVertex, double> vertexInCoreness)
            : this(visitedGraph, edgeWeight, vertexOutCoreness, vertexInCoreness, NgCancellationToken.None) { }

        public BidirectionalKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexOutCoreness, IDictionary<TVertex, double> vertexInCoreness, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeight = edgeWeight;
            mVertexOutCoreness = vertexOutCoreness;
            mVertexInCoreness = vertexInCoreness;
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

        /// <summary>
        /// When an in-coreness map is also present, the out run covers 0–50. For example, 80%
        /// becomes 40, and 99% becomes 49 through integer division. Otherwise the value passes
        /// through unchanged.
        /// </summary>
        private void OutSubProgressChangedHandler(int percentComplete)
        {
            if (VertexInCoreness != null)
            {
                percentComplete /= 2;
            }
            OnProgressChanged(percentComplete);
        }
        /// <summary>
        /// When an out-coreness map is also present, the in run covers 50–100. For example, 80%
        /// becomes 50 + 40 = 90. Otherwise the value passes through unchanged.
        /// </summary>
        private void InSubProgressChangedHandler(int percentComplete)
        {
            if (VertexOutCoreness != null)
            {
                percentComplete = 50 + (percentComplete / 2);
            }
            OnProgressChanged(percentComplete);
        }
    }
}
