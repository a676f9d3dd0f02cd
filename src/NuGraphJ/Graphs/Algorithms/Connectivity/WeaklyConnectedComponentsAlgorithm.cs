/*
 * Weakly connected components of a directed graph: two vertices are in one component when a path
 * joins them ignoring edge directions. Only out-edges can be listed, so each edge merges the sets
 * of its two ends in a disjoint-set forest; the sets are then numbered 0..n-1 in vertex order.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
    /// <summary>
    /// Computes the weakly connected components of a directed graph. The components are numbered
    /// from 0 to <see cref="ComponentCount"/> - 1.
    /// </summary>
    public sealed class WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDictionary<TVertex, int> components;
        private int componentCount;

        public WeaklyConnectedComponentsAlgorithm(TGraph visitedGraph, IDictionary<TVertex, int> components)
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

            NgForestDisjointSet<TVertex> forest = new NgForestDisjointSet<TVertex>(VisitedGraph.Vertices);
            foreach (TVertex u in VisitedGraph.Vertices)
            {
                foreach (TEdge e in VisitedGraph.OutEdges(u))
                    forest.Union(u, VisitedGraph.Target(e));
            }

            Dictionary<TVertex, int> setNumbers = new Dictionary<TVertex, int>();
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                TVertex set = forest.FindSet(v);
                int number;
                if (!setNumbers.TryGetValue(set, out number))
                {
                    number = componentCount++;
                    setNumbers[set] = number;
                }
                components[v] = number;
            }
        }
    }
}
