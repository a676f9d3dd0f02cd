/*
 * Dijkstra's single-source shortest paths over the adjacency concept: from each settled vertex it
 * relaxes AdjEdges, so it follows out-edges in a directed graph and incident edges in an
 * undirected one. When a vertex is settled, the edge that gave its final distance is reported to
 * the tree-edge observers, so a predecessor recorder builds the shortest-path tree.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath
{
    /// <summary>
    /// Computes the shortest distance from the root vertex to every vertex of a graph whose edge
    /// weights are not negative.
    /// </summary>
    public sealed class DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        ITreeBuilderAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> edgeWeights;
        private Dictionary<TVertex, double> distances;
        private VertexEdgeAction<TVertex, TEdge> treeEdgeObservers;

        public DijkstraShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights)
            : base(visitedGraph, NgCancellationToken.None)
        {
            if (edgeWeights == null)
                throw new ArgumentNullException("edgeWeights");
            this.edgeWeights = edgeWeights;
        }

        /// <summary>
        /// The distance of every vertex from the root after Compute; a vertex the root does not
        /// reach has positive infinity.
        /// </summary>
        public IDictionary<TVertex, double> Distances
        {
            get { return distances; }
        }

        /// <summary>
        /// Called with (tree vertex, edge) once per vertex other than the root, when the vertex's
        /// distance becomes final.
        /// </summary>
        public void AddTreeEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            treeEdgeObservers += action;
        }

        public void RemoveTreeEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            treeEdgeObservers -= action;
        }

        protected override void InternalCompute()
        {
            TVertex root;
            if (!TryGetRootVertex(out root))
                throw new InvalidOperationException("root vertex not set");

            distances = new Dictionary<TVertex, double>(VisitedGraph.VertexCount);
            foreach (TVertex v in VisitedGraph.Vertices)
                distances[v] = double.PositiveInfinity;

            Dictionary<TVertex, TEdge> predecessors = new Dictionary<TVertex, TEdge>();
            HashSet<TVertex> settled = new HashSet<TVertex>();
            NgBinaryQueue<TVertex, double> queue = new NgBinaryQueue<TVertex, double>(v => distances[v]);
            distances[root] = 0;
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                TVertex u = queue.Dequeue();
                settled.Add(u);
                TEdge treeEdge;
                if (predecessors.TryGetValue(u, out treeEdge) && treeEdgeObservers != null)
                    treeEdgeObservers(VisitedGraph.Opposite(treeEdge, u), treeEdge);

                foreach (TEdge e in VisitedGraph.AdjEdges(u))
                {
                    TVertex v = VisitedGraph.Opposite(e, u);
                    if (settled.Contains(v))
                        continue;
                    double d = distances[u] + edgeWeights(e);
                    if (d < distances[v])
                    {
                        distances[v] = d;
                        predecessors[v] = e;
                        if (queue.Contains(v))
                            queue.Update(v);
                        else
                            queue.Enqueue(v);
                    }
                }
            }
        }
    }
}
