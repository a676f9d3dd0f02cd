using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
public sealed partial class BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>
{
    /// <summary>
    /// Closes a block when the search leaves u. If no back edge from u's subtree climbs above its
    /// parent p, the edges pushed since the tree edge p-u form one block: they are popped and
    /// numbered, and p is an articulation point, unless p is a root with a single child. Then p's
    /// low number takes u's.
    /// </summary>
    private void FinishVertex(TVertex u)
    {
        if (IsRoot(u))
        {
            return;
        }
        TVertex p = ParentVertex(u);
        bool parentIsRoot = IsRoot(p);
        if (parentIsRoot)
        {
            ++mRootChildCount;
        }
        if (mLowNum[u] >= mDfsNum[p])
        {
            TEdge parentEdge = mParentEdge[u];
            TEdge e;
            do
            {
                e = mEdgeStack.Pop();
                mEdgeComponents[e] = mComponentCount;
            } while (!e.Equals(parentEdge));
            ++mComponentCount;

            if (!parentIsRoot || mRootChildCount > 1)
            {
                mVertexComponents[p] = -1;
            }
        }
        mLowNum[p] = Math.Min(mLowNum[p], mLowNum[u]);
    }
}
}
