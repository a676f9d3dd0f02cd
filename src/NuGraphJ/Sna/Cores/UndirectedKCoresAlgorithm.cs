/*
 * Computes coreness on an undirected graph and writes the results into the caller's dictionary. It
 * runs DoUnweightedCompute when no edge-weight function is given and DoWeightedCompute otherwise.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class UndirectedKCoresAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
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
        private readonly IDictionary<TVertex, double> mVertexCoreness;

        public Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }
        public IDictionary<TVertex, double> VertexCoreness
        {
            get { return mVertexCoreness; }
        }

        /// <summary>
        /// Uses NgCancellationToken.None, so this run cannot be cancelled.
        /// </summary>
        public UndirectedKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexCoreness)
            : this(visitedGraph, edgeWeight, vertexCoreness, NgCancellationToken.None) { }

        public UndirectedKCoresAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight, IDictionary<TVertex, double> vertexCoreness, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeight = edgeWeight;
            mVertexCoreness = vertexCoreness;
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
