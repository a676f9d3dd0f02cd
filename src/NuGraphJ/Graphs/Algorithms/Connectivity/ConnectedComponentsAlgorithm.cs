/*
 * Numbers the connected components of an undirected graph (or of an undirected view of a directed
 * one) by searching from each vertex not yet numbered. The search follows UEdges, so every edge
 * joins its two ends whatever its direction. The root's component, when a root is set, is 0; the
 * others follow the graph's vertex order.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
    /// <summary>
    /// Computes the connected components of an undirected graph. The components are numbered from
    /// 0 to <see cref="ComponentCount"/> - 1.
    /// </summary>
    public sealed class ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Caller-supplied map, cleared on each computation.
        /// </summary>
        private readonly IDictionary<TVertex, int> components;
        private int componentCount;

        public ConnectedComponentsAlgorithm(TGraph visitedGraph)
            : this(visitedGraph, new Dictionary<TVertex, int>())
        {
        }

        public ConnectedComponentsAlgorithm(TGraph visitedGraph, IDictionary<TVertex, int> components)
            : this(visitedGraph, components, NgCancellationToken.None)
        {
        }

        public ConnectedComponentsAlgorithm(TGraph visitedGraph, IDictionary<TVertex, int> components,
                                            NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            if (components == null)
                throw new ArgumentNullException("components");
            this.components = components;
        }

        /// <summary>
        /// Gets the number of connected components; 0 for an empty graph.
        /// </summary>
        public int ComponentCount
        {
            get { return componentCount; }
        }

        /// <summary>
        /// Gets the map of each vertex to its component number.
        /// </summary>
        public IDictionary<TVertex, int> Components
        {
            get { return components; }
        }

        protected override void InternalCompute()
        {
            componentCount = 0;
            components.Clear();

            TVertex root;
            if (TryGetRootVertex(out root))
                Number(root);
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                if (!components.ContainsKey(v))
                    Number(v);
            }
        }

        /// <summary>
        /// Gives the next component number to start and to every vertex reachable from it.
        /// </summary>
        private void Number(TVertex start)
        {
            ThrowIfCancellationRequested();
            int component = componentCount++;
            Stack<TVertex> stack = new Stack<TVertex>();
            components[start] = component;
            stack.Push(start);
            while (stack.Count > 0)
            {
                TVertex u = stack.Pop();
                foreach (TEdge e in VisitedGraph.UEdges(u))
                {
                    TVertex v = VisitedGraph.Opposite(e, u);
                    if (!components.ContainsKey(v))
                    {
                        components[v] = component;
                        stack.Push(v);
                    }
                }
            }
        }
    }
}
