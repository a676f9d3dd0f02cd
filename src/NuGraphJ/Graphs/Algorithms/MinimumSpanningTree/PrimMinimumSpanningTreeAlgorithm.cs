/*
 * Prim's minimum spanning tree: the tree grows from the root, each step adding the cheapest edge
 * that joins a tree vertex to a vertex outside the tree. Each added edge is reported to the
 * tree-edge observers. Only the root's connected component is spanned.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumSpanningTree
{
    /// <summary>
    /// Computes a minimum spanning tree of the root vertex's component of an undirected graph.
    /// </summary>
    public sealed class PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        ITreeBuilderAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> edgeWeights;
        private VertexEdgeAction<TVertex, TEdge> treeEdgeObservers;

        public PrimMinimumSpanningTreeAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights)
            : base(visitedGraph, NgCancellationToken.None)
        {
            if (edgeWeights == null)
                throw new ArgumentNullException("edgeWeights");
            this.edgeWeights = edgeWeights;
        }

        /// <summary>
        /// Called with (tree vertex, edge) for each edge added to the tree.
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

            // key[v] is the weight of the cheapest edge joining v to the tree so far.
            Dictionary<TVertex, double> key = new Dictionary<TVertex, double>();
            Dictionary<TVertex, TEdge> cheapestEdge = new Dictionary<TVertex, TEdge>();
            HashSet<TVertex> inTree = new HashSet<TVertex>();
            NgBinaryQueue<TVertex, double> queue = new NgBinaryQueue<TVertex, double>(v => key[v]);
            key[root] = 0;
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                TVertex u = queue.Dequeue();
                inTree.Add(u);
                TEdge treeEdge;
                if (cheapestEdge.TryGetValue(u, out treeEdge) && treeEdgeObservers != null)
                    treeEdgeObservers(VisitedGraph.Opposite(treeEdge, u), treeEdge);

                foreach (TEdge e in VisitedGraph.UEdges(u))
                {
                    TVertex v = VisitedGraph.Opposite(e, u);
                    if (inTree.Contains(v))
                        continue;
                    double w = edgeWeights(e);
                    double old;
                    if (!key.TryGetValue(v, out old))
                    {
                        key[v] = w;
                        cheapestEdge[v] = e;
                        queue.Enqueue(v);
                    }
                    else if (w < old)
                    {
                        key[v] = w;
                        cheapestEdge[v] = e;
                        queue.Update(v);
                    }
                }
            }
        }
    }
}
