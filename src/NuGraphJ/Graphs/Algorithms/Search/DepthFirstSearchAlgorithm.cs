/*
 * Depth-first search over the adjacency concept: from each vertex it follows AdjEdges and takes
 * the far end with the graph's Opposite, so it walks the out-edges of a directed graph and the
 * incident edges of an undirected one. Observers are plain delegates added and removed through
 * the Add/Remove methods. The search keeps its own stack of edge enumerators instead of
 * recursing, so deep graphs do not overflow the call stack.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Search
{
    /// <summary>
    /// Depth-first search of a directed or undirected graph. Every vertex is visited: the root
    /// vertex first when one is set, then each vertex still undiscovered, in the graph's vertex
    /// order, each starting a new search tree.
    /// </summary>
    /// <remarks>
    /// An edge to an undiscovered vertex is a tree edge; an edge to a vertex that is discovered but
    /// not finished is a back edge. In an undirected graph the tree edge to the parent is met again
    /// from the child, and is then reported as a back edge too. Edges to finished vertices are not
    /// reported.
    /// </remarks>
    public sealed class DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        IVertexPredecessorRecorderAlgorithm<TVertex, TEdge>,
        IVertexTimeStamperAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private Dictionary<TVertex, GraphColor> vertexColors;

        private VertexAction<TVertex> startVertexObservers;
        private VertexAction<TVertex> discoverVertexObservers;
        private VertexAction<TVertex> finishVertexObservers;
        private VertexEdgeAction<TVertex, TEdge> treeEdgeObservers;
        private VertexEdgeAction<TVertex, TEdge> backEdgeObservers;

        public DepthFirstSearchAlgorithm(TGraph visitedGraph)
            : base(visitedGraph, NgCancellationToken.None)
        {
        }

        /// <summary>Called with the first vertex of each search tree.</summary>
        public void AddStartVertexObserver(VertexAction<TVertex> action)
        {
            startVertexObservers += action;
        }

        public void RemoveStartVertexObserver(VertexAction<TVertex> action)
        {
            startVertexObservers -= action;
        }

        /// <summary>Called when a vertex is reached for the first time.</summary>
        public void AddDiscoverVertexObserver(VertexAction<TVertex> action)
        {
            discoverVertexObservers += action;
        }

        public void RemoveDiscoverVertexObserver(VertexAction<TVertex> action)
        {
            discoverVertexObservers -= action;
        }

        /// <summary>Called when all edges of a vertex have been explored.</summary>
        public void AddFinishVertexObserver(VertexAction<TVertex> action)
        {
            finishVertexObservers += action;
        }

        public void RemoveFinishVertexObserver(VertexAction<TVertex> action)
        {
            finishVertexObservers -= action;
        }

        /// <summary>Called with (source vertex, edge) for each edge that reaches a new vertex.</summary>
        public void AddTreeEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            treeEdgeObservers += action;
        }

        public void RemoveTreeEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            treeEdgeObservers -= action;
        }

        /// <summary>Called with (source vertex, edge) for each edge to an open vertex.</summary>
        public void AddBackEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            backEdgeObservers += action;
        }

        public void RemoveBackEdgeObserver(VertexEdgeAction<TVertex, TEdge> action)
        {
            backEdgeObservers -= action;
        }

        protected override void Initialize()
        {
            vertexColors = new Dictionary<TVertex, GraphColor>(VisitedGraph.VertexCount);
            foreach (TVertex v in VisitedGraph.Vertices)
                vertexColors[v] = GraphColor.White;
        }

        protected override void InternalCompute()
        {
            TVertex root;
            if (TryGetRootVertex(out root))
                Visit(root);
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                if (vertexColors[v] == GraphColor.White)
                    Visit(v);
            }
        }

        /// <summary>
        /// Searches the tree started at root.
        /// </summary>
        private void Visit(TVertex root)
        {
            if (startVertexObservers != null)
                startVertexObservers(root);
            Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>> stack =
                new Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>>();
            Discover(root, stack);
            while (stack.Count > 0)
            {
                TVertex u = stack.Peek().Key;
                IEnumerator<TEdge> edges = stack.Peek().Value;
                if (edges.MoveNext())
                {
                    TEdge e = edges.Current;
                    TVertex v = VisitedGraph.Opposite(e, u);
                    GraphColor color = vertexColors[v];
                    if (color == GraphColor.White)
                    {
                        if (treeEdgeObservers != null)
                            treeEdgeObservers(u, e);
                        Discover(v, stack);
                    }
                    else if (color == GraphColor.Gray)
                    {
                        if (backEdgeObservers != null)
                            backEdgeObservers(u, e);
                    }
                }
                else
                {
                    stack.Pop();
                    edges.Dispose();
                    vertexColors[u] = GraphColor.Black;
                    if (finishVertexObservers != null)
                        finishVertexObservers(u);
                }
            }
        }

        private void Discover(TVertex u, Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>> stack)
        {
            vertexColors[u] = GraphColor.Gray;
            if (discoverVertexObservers != null)
                discoverVertexObservers(u);
            stack.Push(new KeyValuePair<TVertex, IEnumerator<TEdge>>(u, VisitedGraph.AdjEdges(u).GetEnumerator()));
        }
    }
}
