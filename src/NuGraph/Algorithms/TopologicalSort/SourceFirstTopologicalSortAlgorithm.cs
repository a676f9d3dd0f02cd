/*
 * Topological order of a directed acyclic graph built from the sources: the vertices with no
 * in-edge are listed first, in the order of Vertices, and removing a listed vertex's out-edges
 * makes its successors sources in turn (first in, first out). Vertices left unlisted lie on or
 * behind a cycle, and the sort throws.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Algorithms.TopologicalSort
{
    public sealed class SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IList<TVertex> mSortedVertices;

        public SourceFirstTopologicalSortAlgorithm(TGraph g)
            : base(null, g)
        {
        }

        public IList<TVertex> SortedVertices
        {
            get { return this.mSortedVertices; }
        }

        /// <summary>
        /// Clears the list, then fills it with the vertices in topological order.
        /// </summary>
        public void Compute(IList<TVertex> vertices)
        {
            this.mSortedVertices = vertices;
            this.Compute();
        }

        protected override void InternalCompute()
        {
            if (this.mSortedVertices == null)
                this.mSortedVertices = new List<TVertex>(this.VisitedGraph.VertexCount);
            this.mSortedVertices.Clear();
            ICancelManager cancelManager = this.Services.CancelManager;

            Dictionary<TVertex, int> inDegrees = new Dictionary<TVertex, int>(this.VisitedGraph.VertexCount);
            foreach (TVertex v in this.VisitedGraph.Vertices)
                inDegrees[v] = 0;
            foreach (TVertex u in this.VisitedGraph.Vertices)
                foreach (TEdge e in this.VisitedGraph.OutEdges(u))
                    ++inDegrees[this.VisitedGraph.Opposite(e, u)];

            Queue<TVertex> sources = new Queue<TVertex>();
            foreach (TVertex v in this.VisitedGraph.Vertices)
                if (inDegrees[v] == 0)
                    sources.Enqueue(v);
            while (sources.Count > 0)
            {
                if (cancelManager.IsCanceling)
                    return;
                TVertex u = sources.Dequeue();
                this.mSortedVertices.Add(u);
                foreach (TEdge e in this.VisitedGraph.OutEdges(u))
                {
                    TVertex v = this.VisitedGraph.Opposite(e, u);
                    if (--inDegrees[v] == 0)
                        sources.Enqueue(v);
                }
            }
            if (this.mSortedVertices.Count < this.VisitedGraph.VertexCount)
                throw new InvalidGraphTypeException("the graph has a cycle");
        }
    }
}
