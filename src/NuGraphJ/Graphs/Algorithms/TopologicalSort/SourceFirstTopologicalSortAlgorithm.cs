/*
 * Topological sort that takes the sources first: every vertex with no in-edge starts in the queue,
 * and taking a vertex out lowers the in-degree of its targets, queueing each one whose in-degree
 * reaches zero. Vertices left over at the end lie on or behind a directed cycle.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.TopologicalSort
{
    /// <summary>
    /// Orders the vertices of a directed acyclic graph so that every edge goes from an earlier
    /// vertex to a later one, taking each vertex as soon as all its sources have been taken.
    /// </summary>
    public sealed class SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IList<TVertex> sortedVertices;

        public SourceFirstTopologicalSortAlgorithm(TGraph visitedGraph)
            : base(visitedGraph, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Clears the given list and fills it with the vertices in source-first topological order.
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
            Dictionary<TVertex, int> inDegree = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
            foreach (TVertex v in VisitedGraph.Vertices)
                inDegree[v] = 0;
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                foreach (TEdge e in VisitedGraph.OutEdges(v))
                    ++inDegree[VisitedGraph.Target(e)];
            }

            Queue<TVertex> sources = new Queue<TVertex>();
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                if (inDegree[v] == 0)
                    sources.Enqueue(v);
            }
            while (sources.Count > 0)
            {
                TVertex u = sources.Dequeue();
                sortedVertices.Add(u);
                foreach (TEdge e in VisitedGraph.OutEdges(u))
                {
                    TVertex v = VisitedGraph.Target(e);
                    if (--inDegree[v] == 0)
                        sources.Enqueue(v);
                }
            }
            if (sortedVertices.Count < VisitedGraph.VertexCount)
                throw new InvalidGraphTypeException("The graph has a cycle, so it has no topological order.");
        }
    }
}
