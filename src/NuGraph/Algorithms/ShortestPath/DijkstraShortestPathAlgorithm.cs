/*
 * Single-source shortest paths for non-negative edge weights. Vertices leave a Fibonacci queue in
 * order of distance from the root; each one taken out is final, and its adjacency edges lower the
 * distances of the vertices beyond them. When a vertex is taken out, the edge that gave it its
 * final distance is reported as a tree edge, so observers see the shortest-path tree. Vertices the
 * root cannot reach keep distance +infinity.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.ShortestPath
{
    public sealed class DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        ITreeBuilderAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> mWeights;
        private Dictionary<TVertex, double> mDistances;

        public DijkstraShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> weights)
            : base(null, visitedGraph)
        {
            if (weights == null)
                throw new ArgumentNullException("weights");
            this.mWeights = weights;
        }

        public event VertexEdgeAction<TVertex, TEdge> TreeEdge;

        /// <summary>
        /// Distance of every vertex from the root after Compute.
        /// </summary>
        public IDictionary<TVertex, double> Distances
        {
            get { return this.mDistances; }
        }

        protected override void InternalCompute()
        {
            TVertex root;
            if (!this.TryGetRootVertex(out root))
                throw new InvalidOperationException("root vertex not set");
            ICancelManager cancelManager = this.Services.CancelManager;

            this.mDistances = new Dictionary<TVertex, double>(this.VisitedGraph.VertexCount);
            foreach (TVertex v in this.VisitedGraph.Vertices)
                this.mDistances[v] = double.PositiveInfinity;
            // The vertex and edge that last lowered each vertex's distance.
            Dictionary<TVertex, KeyValuePair<TVertex, TEdge>> predecessors = new Dictionary<TVertex, KeyValuePair<TVertex, TEdge>>();
            HashSet<TVertex> finished = new HashSet<TVertex>();
            FibonacciQueue<TVertex, double> queue = new FibonacciQueue<TVertex, double>(v => this.mDistances[v]);

            this.mDistances[root] = 0;
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                if (cancelManager.IsCanceling)
                    return;
                TVertex u = queue.Dequeue();
                finished.Add(u);
                KeyValuePair<TVertex, TEdge> predecessor;
                if (this.TreeEdge != null && predecessors.TryGetValue(u, out predecessor))
                    this.TreeEdge(predecessor.Key, predecessor.Value);
                foreach (TEdge e in this.VisitedGraph.AdjEdges(u))
                {
                    TVertex v = this.VisitedGraph.Opposite(e, u);
                    if (finished.Contains(v))
                        continue;
                    double distance = this.mDistances[u] + this.mWeights(e);
                    if (distance < this.mDistances[v])
                    {
                        this.mDistances[v] = distance;
                        predecessors[v] = new KeyValuePair<TVertex, TEdge>(u, e);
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
