/*
 * Topological sort by depth-first search: a vertex finishes only after every vertex it leads to,
 * so the reverse of the finishing order puts each edge's source before its target. A back edge
 * means a directed cycle, and then no such order exists.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.TopologicalSort
{
    /// <summary>
    /// Orders the vertices of a directed acyclic graph so that every edge goes from an earlier
    /// vertex to a later one.
    /// </summary>
    public sealed class TopologicalSortAlgorithm<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IList<TVertex> sortedVertices;

        public TopologicalSortAlgorithm(TGraph visitedGraph)
            : base(visitedGraph, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Clears the given list and fills it with the vertices in topological order.
        /// </summary>
        /// <exception cref="InvalidGraphTypeException">The graph has a directed cycle.</exception>
        public void Compute(IList<TVertex> vertices)
        {
            if (vertices == null)
                throw new ArgumentNullException("vertices");
            sortedVertices = vertices;
            Compute();
        }

        protected override void InternalCompute()
        {
            sortedVertices.Clear();
            DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs =
                new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph);
            VertexEdgeAction<TVertex, TEdge> backEdge = this.BackEdge;
            VertexAction<TVertex> finishVertex = this.FinishVertex;
            dfs.AddBackEdgeObserver(backEdge);
            dfs.AddFinishVertexObserver(finishVertex);
            try
            {
                dfs.Compute();
            }
            finally
            {
                dfs.RemoveBackEdgeObserver(backEdge);
                dfs.RemoveFinishVertexObserver(finishVertex);
            }
        }

        private void BackEdge(TVertex u, TEdge e)
        {
            throw new InvalidGraphTypeException("The graph has a cycle, so it has no topological order.");
        }

        private void FinishVertex(TVertex u)
        {
            // Finished last comes first.
            sortedVertices.Insert(0, u);
        }
    }
}
