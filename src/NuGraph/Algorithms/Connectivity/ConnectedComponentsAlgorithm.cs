/*
 * Numbers the connected components of an undirected graph 0, 1, 2 and so on, in the order a
 * depth-first search starts them, so the component of the root, when one is given, is 0. The
 * caller's dictionary is cleared and then maps every vertex to its component.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
    public sealed class ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDictionary<TVertex, int> mComponents;
        private int mComponentCount;

        public ConnectedComponentsAlgorithm(TGraph g)
            : this(g, new Dictionary<TVertex, int>())
        {
        }

        public ConnectedComponentsAlgorithm(TGraph g, IDictionary<TVertex, int> components)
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

            DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(this, this.VisitedGraph);
            dfs.StartVertex += delegate(TVertex v) { ++this.mComponentCount; };
            dfs.DiscoverVertex += delegate(TVertex v) { this.mComponents[v] = this.mComponentCount - 1; };
            TVertex root;
            if (this.TryGetRootVertex(out root))
                dfs.Compute(root);
            else
                dfs.Compute();
        }
    }
}
