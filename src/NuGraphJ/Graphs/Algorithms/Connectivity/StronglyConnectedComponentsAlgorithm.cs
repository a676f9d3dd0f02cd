/*
 * Tarjan's strongly connected components over the out-edges of a directed graph. The search keeps
 * its own stack of edge enumerators instead of recursing. A vertex whose low number equals its own
 * discovery number closes a component: the vertices above it on the component stack are popped
 * and numbered together. Components are numbered 0..n-1 in the order they close, which is a
 * reverse topological order of the condensed graph.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
    /// <summary>
    /// Computes the strongly connected components of a directed graph. The components are
    /// numbered from 0 to <see cref="ComponentCount"/> - 1.
    /// </summary>
    public sealed class StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDictionary<TVertex, int> components;
        private int componentCount;

        public StronglyConnectedComponentsAlgorithm(TGraph visitedGraph, IDictionary<TVertex, int> components)
            : base(visitedGraph, NgCancellationToken.None)
        {
            if (components == null)
                throw new ArgumentNullException("components");
            this.components = components;
        }

        public int ComponentCount
        {
            get { return componentCount; }
        }

        public IDictionary<TVertex, int> Components
        {
            get { return components; }
        }

        protected override void InternalCompute()
        {
            componentCount = 0;
            components.Clear();

            Dictionary<TVertex, int> discovery = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
            Dictionary<TVertex, int> low = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
            Stack<TVertex> open = new Stack<TVertex>();
            Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>> search =
                new Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>>();

            foreach (TVertex start in VisitedGraph.Vertices)
            {
                if (discovery.ContainsKey(start))
                    continue;
                Discover(start, discovery, low, open, search);
                while (search.Count > 0)
                {
                    TVertex u = search.Peek().Key;
                    IEnumerator<TEdge> edges = search.Peek().Value;
                    if (edges.MoveNext())
                    {
                        TVertex v = VisitedGraph.Target(edges.Current);
                        if (!discovery.ContainsKey(v))
                            Discover(v, discovery, low, open, search);
                        else if (!components.ContainsKey(v))
                            // v is still open, so it lies on the current search path's component stack.
                            low[u] = Math.Min(low[u], discovery[v]);
                        continue;
                    }

                    search.Pop();
                    edges.Dispose();
                    if (search.Count > 0)
                    {
                        TVertex parent = search.Peek().Key;
                        low[parent] = Math.Min(low[parent], low[u]);
                    }
                    if (low[u] == discovery[u])
                    {
                        TVertex w;
                        do
                        {
                            w = open.Pop();
                            components[w] = componentCount;
                        } while (!w.Equals(u));
                        ++componentCount;
                    }
                }
            }
        }

        private void Discover(TVertex u, Dictionary<TVertex, int> discovery, Dictionary<TVertex, int> low,
                              Stack<TVertex> open, Stack<KeyValuePair<TVertex, IEnumerator<TEdge>>> search)
        {
            discovery[u] = low[u] = discovery.Count;
            open.Push(u);
            search.Push(new KeyValuePair<TVertex, IEnumerator<TEdge>>(u, VisitedGraph.OutEdges(u).GetEnumerator()));
        }
    }
}
