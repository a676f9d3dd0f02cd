/*
 * Strongly connected components of a directed graph by Tarjan's method on depth-first search
 * events. Each discovered vertex gets a DFS number and is pushed on a stack; an edge to a vertex
 * still on the stack lowers the low number of the vertex it leaves. A vertex that finishes with
 * its low number equal to its DFS number closes a component: the stack is popped down to it.
 * Components are numbered 0..n-1 in the order they close, which is a reverse topological order
 * of the condensed graph.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
    public sealed class StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        AlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDictionary<TVertex, int> mComponents;
        private int mComponentCount;
        private int mDfsIndex;
        private Dictionary<TVertex, int> mDfsNum;
        private Dictionary<TVertex, int> mLowNum;
        private Dictionary<TVertex, TVertex> mParent;
        private Stack<TVertex> mStack;

        public StronglyConnectedComponentsAlgorithm(TGraph g, IDictionary<TVertex, int> components)
            : base(null, g)
        {
            if (components == null)
                throw new ArgumentNullException("components");
            this.mComponents = components;
        }

        public int ComponentCount
        {
            get { return this.mComponentCount; }
        }

        public IDictionary<TVertex, int> Components
        {
            get { return this.mComponents; }
        }

        protected override void InternalCompute()
        {
            this.mComponentCount = 0;
            this.mComponents.Clear();
            this.mDfsIndex = 0;
            this.mDfsNum = new Dictionary<TVertex, int>();
            this.mLowNum = new Dictionary<TVertex, int>();
            this.mParent = new Dictionary<TVertex, TVertex>();
            this.mStack = new Stack<TVertex>();

            DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(this, this.VisitedGraph);
            dfs.DiscoverVertex += this.DiscoverVertex;
            dfs.TreeEdge += delegate(TVertex u, TEdge e) { this.mParent[this.VisitedGraph.Opposite(e, u)] = u; };
            dfs.BackEdge += this.NonTreeEdge;
            dfs.ForwardOrCrossEdge += this.NonTreeEdge;
            dfs.FinishVertex += this.FinishVertex;
            dfs.Compute();
        }

        private void DiscoverVertex(TVertex u)
        {
            this.mDfsNum[u] = this.mLowNum[u] = ++this.mDfsIndex;
            this.mStack.Push(u);
        }

        private void NonTreeEdge(TVertex u, TEdge e)
        {
            TVertex v = this.VisitedGraph.Opposite(e, u);
            // A vertex off the stack already belongs to a closed component.
            if (!this.mComponents.ContainsKey(v))
                this.mLowNum[u] = Math.Min(this.mLowNum[u], this.mDfsNum[v]);
        }

        private void FinishVertex(TVertex u)
        {
            if (this.mLowNum[u] == this.mDfsNum[u])
            {
                TVertex v;
                do
                {
                    v = this.mStack.Pop();
                    this.mComponents[v] = this.mComponentCount;
                }
                while (!v.Equals(u));
                ++this.mComponentCount;
            }
            TVertex p;
            if (this.mParent.TryGetValue(u, out p))
                this.mLowNum[p] = Math.Min(this.mLowNum[p], this.mLowNum[u]);
        }
    }
}
