/*
 * Depth-first search over the adjacency edges of a graph: out-edges of a directed graph, incident
 * edges of an undirected one, the far end of an edge being the graph's Opposite. Every vertex is
 * visited: the root first when one is set, then each vertex still undiscovered, in the order of
 * Vertices. StartVertex marks the start of each search tree. An edge to an undiscovered vertex is
 * a tree edge, an edge to a vertex still on the search path a back edge (so in an undirected graph
 * the edge back to the parent is reported as a back edge too), an edge to a finished vertex a
 * forward or cross edge. The search keeps its own stack, so deep graphs do not overflow the call
 * stack, and stops at the next edge once cancellation is requested.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Search
{
    public sealed class DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        IVertexPredecessorRecorderAlgorithm<TVertex, TEdge>,
        IVertexTimeStamperAlgorithm<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private Dictionary<TVertex, GraphColor> mVertexColors;

        public DepthFirstSearchAlgorithm(TGraph visitedGraph)
            : this(null, visitedGraph)
        {
        }

        public DepthFirstSearchAlgorithm(IComputationComponent host, TGraph visitedGraph)
            : base(host, visitedGraph)
        {
        }

        public event VertexAction<TVertex> StartVertex;
        public event VertexAction<TVertex> DiscoverVertex;
        public event VertexEdgeAction<TVertex, TEdge> TreeEdge;
        public event VertexEdgeAction<TVertex, TEdge> BackEdge;
        public event VertexEdgeAction<TVertex, TEdge> ForwardOrCrossEdge;
        public event VertexAction<TVertex> FinishVertex;

        protected override void InternalCompute()
        {
            this.mVertexColors = new Dictionary<TVertex, GraphColor>(this.VisitedGraph.VertexCount);
            foreach (TVertex v in this.VisitedGraph.Vertices)
                this.mVertexColors[v] = GraphColor.White;

            ICancelManager cancelManager = this.Services.CancelManager;
            TVertex root;
            if (this.TryGetRootVertex(out root))
                this.Search(root);
            foreach (TVertex v in this.VisitedGraph.Vertices)
            {
                if (cancelManager.IsCanceling)
                    return;
                if (this.mVertexColors[v] == GraphColor.White)
                    this.Search(v);
            }
        }

        /// <summary>
        /// Visits the search tree rooted at root.
        /// </summary>
        private void Search(TVertex root)
        {
            ICancelManager cancelManager = this.Services.CancelManager;
            if (this.StartVertex != null)
                this.StartVertex(root);
            Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>> stack = new Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>>();
            stack.Push(this.Discover(root));
            while (stack.Count > 0)
            {
                if (cancelManager.IsCanceling)
                    return;
                TVertex u = stack.Peek().Key;
                IEnumerator<TEdge> edges = stack.Peek().Value;
                if (edges.MoveNext())
                {
                    TEdge e = edges.Current;
                    TVertex v = this.VisitedGraph.Opposite(e, u);
                    GraphColor color = this.mVertexColors[v];
                    if (color == GraphColor.White)
                    {
                        if (this.TreeEdge != null)
                            this.TreeEdge(u, e);
                        stack.Push(this.Discover(v));
                    }
                    else if (color == GraphColor.Gray)
                    {
                        if (this.BackEdge != null)
                            this.BackEdge(u, e);
                    }
                    else if (this.ForwardOrCrossEdge != null)
                        this.ForwardOrCrossEdge(u, e);
                }
                else
                {
                    stack.Pop();
                    this.mVertexColors[u] = GraphColor.Black;
                    if (this.FinishVertex != null)
                        this.FinishVertex(u);
                }
            }
        }

        private KeyValuePair<TVertex, IEnumerator<TEdge>> Discover(TVertex v)
        {
            this.mVertexColors[v] = GraphColor.Gray;
            if (this.DiscoverVertex != null)
                this.DiscoverVertex(v);
            return new KeyValuePair<TVertex, IEnumerator<TEdge>>(v, this.VisitedGraph.AdjEdges(v).GetEnumerator());
        }
    }
}
