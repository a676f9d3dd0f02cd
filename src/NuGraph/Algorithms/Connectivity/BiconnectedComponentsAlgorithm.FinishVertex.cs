/*
 * The finish handler of the biconnected components search. When a vertex u is finished, its low
 * number is passed up to its parent p. If nothing below u reaches above p, the edges pushed since
 * the tree edge p-u form one block: they are popped and numbered, and p is marked an articulation
 * point (-1), unless p is a search root with only this one child.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Connectivity
{
    public sealed partial class BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private void FinishVertex(TVertex u)
        {
            if (this.IsRoot(u))
                return;
            TVertex p = this.ParentVertex(u);
            this.mLowNum[p] = Math.Min(this.mLowNum[p], this.mLowNum[u]);
            if (this.mLowNum[u] < this.mDfsNum[p])
                return;

            TEdge parentEdge = this.mParentEdge[u];
            TEdge e;
            do
            {
                e = this.mEdgeStack.Pop();
                this.mEdgeComponents[e] = this.mComponentCount;
            }
            while (!e.Equals(parentEdge));

            if (!this.IsRoot(p) || ++this.mRootChildCount > 1)
                this.mVertexComponents[p] = -1;
            ++this.mComponentCount;
        }
    }
}
