/*
 * Weakly connected components of a directed graph: the components when edge directions are
 * ignored. Every out-edge joins the blocks of its two ends in a partition; the blocks are then
 * numbered 0..n-1 in the order of Vertices.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
    public sealed class WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
        AlgorithmBase<TGraph, TVertex, TEdge>,
        IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The caller's dictionary, which is cleared at the start of each run and then maps every
        /// vertex to its component number.
        /// </summary>
        private readonly IDictionary<TVertex, int> mComponents;
        private int mComponentCount;

        public WeaklyConnectedComponentsAlgorithm(TGraph g, IDictionary<TVertex, int> components)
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
            // This is the host's cancel manager when one was given, else this algorithm's own. If
            // a cancel arrives during the union pass, the run returns with Components empty and
            // ComponentCount 0, because both were reset just above.
            ICancelManager cancelManager = this.Services.CancelManager;

            Partition<TVertex> blocks = new Partition<TVertex>(this.VisitedGraph.Vertices);
            foreach (TVertex u in this.VisitedGraph.Vertices)
            {
                if (cancelManager.IsCanceling)
                    return;
                // Each edge is the out-edge of exactly one vertex, so every edge joins its two
                // ends once, whatever its direction.
                foreach (TEdge e in this.VisitedGraph.OutEdges(u))
                    blocks.UnionBlocks(u, this.VisitedGraph.Opposite(e, u));
            }

            // Maps the canonical vertex of each block to its component number.
            Dictionary<TVertex, int> blockNumbers = new Dictionary<TVertex, int>();
            foreach (TVertex v in this.VisitedGraph.Vertices)
            {
                TVertex canonical = blocks.FindCanonical(v);
                int number;
                // A block is numbered when Vertices first reaches one of its members. For example,
                // with vertices a, b, c and the single edge c to a, a gets 0, b gets 1 and c gets
                // 0 through a's block, so ComponentCount ends at 2.
                if (!blockNumbers.TryGetValue(canonical, out number))
                    blockNumbers[canonical] = number = this.mComponentCount++;
                this.mComponents[v] = number;
            }
        }
    }
}
