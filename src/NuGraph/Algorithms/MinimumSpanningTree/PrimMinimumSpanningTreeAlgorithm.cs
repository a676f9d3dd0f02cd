/*
 * Prim's minimum spanning tree of the root's connected component. The tree grows one vertex at a
 * time: a Fibonacci queue holds the vertices next to the tree, keyed by the weight of the lightest
 * edge joining them to it, and the lightest is added next. When a vertex joins the tree, that edge
 * is reported as a tree edge.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.MinimumSpanningTree
{
    public sealed class PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        ITreeBuilderAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> mWeights;

        public PrimMinimumSpanningTreeAlgorithm(TGraph visitedGraph, Func<TEdge, double> weights)
            : base(null, visitedGraph)
        {
            if (weights == null)
                throw new ArgumentNullException("weights");
            this.mWeights = weights;
        }

        public event VertexEdgeAction<TVertex, TEdge> TreeEdge;

        protected override void InternalCompute()
        {
            TVertex root;
            if (!this.TryGetRootVertex(out root))
                throw new InvalidOperationException("root vertex not set");
            ICancelManager cancelManager = this.Services.CancelManager;

            // Weight of the lightest edge from the tree to each vertex next to it, and that edge
            // with its tree end.
            Dictionary<TVertex, double> keys = new Dictionary<TVertex, double>();
            Dictionary<TVertex, KeyValuePair<TVertex, TEdge>> lightestEdges = new Dictionary<TVertex, KeyValuePair<TVertex, TEdge>>();
            HashSet<TVertex> inTree = new HashSet<TVertex>();
            FibonacciQueue<TVertex, double> queue = new FibonacciQueue<TVertex, double>(v => keys[v]);

            keys[root] = 0;
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                if (cancelManager.IsCanceling)
                    return;
                TVertex u = queue.Dequeue();
                inTree.Add(u);
                KeyValuePair<TVertex, TEdge> lightest;
                if (this.TreeEdge != null && lightestEdges.TryGetValue(u, out lightest))
                    this.TreeEdge(lightest.Key, lightest.Value);
                foreach (TEdge e in this.VisitedGraph.AdjEdges(u))
                {
                    TVertex v = this.VisitedGraph.Opposite(e, u);
                    if (inTree.Contains(v))
                        continue;
                    double weight = this.mWeights(e);
                    double key;
                    if (!keys.TryGetValue(v, out key))
                    {
                        keys[v] = weight;
                        lightestEdges[v] = new KeyValuePair<TVertex, TEdge>(u, e);
                        queue.Enqueue(v);
                    }
                    else if (weight < key)
                    {
                        keys[v] = weight;
                        lightestEdges[v] = new KeyValuePair<TVertex, TEdge>(u, e);
                        queue.Update(v);
                    }
                }
            }
        }
    }
}
