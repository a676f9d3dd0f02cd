/*
 * Topological order of a directed acyclic graph by depth-first search: a vertex is placed before
 * every vertex it reaches, by listing the vertices in reverse order of finishing. A back edge
 * means a cycle, and the sort throws.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Algorithms.TopologicalSort
{
    public sealed class TopologicalSortAlgorithm<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IList<TVertex> mSortedVertices;

        public TopologicalSortAlgorithm(TGraph g)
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

            List<TVertex> finished = new List<TVertex>(this.VisitedGraph.VertexCount);
            DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(this, this.VisitedGraph);
            dfs.BackEdge += delegate(TVertex u, TEdge e) { throw new InvalidGraphTypeException("the graph has a cycle"); };
            dfs.FinishVertex += finished.Add;
            dfs.Compute();
            for (int i = finished.Count - 1; i >= 0; --i)
                this.mSortedVertices.Add(finished[i]);
        }
    }
}
