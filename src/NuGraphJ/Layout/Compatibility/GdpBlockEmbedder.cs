/*
 * Lays out a graph's edge order one biconnected block at a time, using the tree of blocks and
 * articulations built by GmpBlockArticTree. DoBlockEmbedding roots that tree at the base edge's
 * block and sorts the blocks at each articulation with CompareArticBlocks. It then embeds child
 * blocks before their parents, giving each original edge a rising ordinal in a shared map, and
 * sorts the graph's edges by those ordinals. Edges that DoPlanarSubGraph returns for a block are
 * recorded as exclusions, and also as insertions when that block's outer face is simple.
 * Inter-block angle labels are computed last, and the results are read back through the properties
 * after DoBlockEmbedding has run.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    public class GdpBlockEmbedder
    {
        /// <summary>
        /// The graph being embedded; DoBlockEmbedding reorders its edges, and InterBlockEdgeAngles
        /// hides and then restores some of its edges.
        /// </summary>
        GmpGraph mobjGraph;
        GmpEdge mobjBaseEdge;
        /// <summary>
        /// When true, the outer face chosen for the root block is reversed after the longer side
        /// has been picked.
        /// </summary>
        bool mblnBaseFlip;
        /// <summary>
        /// Set only while the root block is embedded, because only that call of
        /// FindOuterFaceOnBlock receives a null parent articulation.
        /// </summary>
        GmpEdge mobjOuterEdge;
        /// <summary>
        /// These three lists are replaced with new ones on each DoBlockEmbedding call; they hold
        /// original graph edges, not block-graph edges.
        /// </summary>
        GmpEdgeList mobjInsertionEdges;
        GmpEdgeList mobjExclusionEdges;
        GmpEdgeList mobjBarrierEdges;
        GmpEdgeMap<GdpAngleLabel> mobjAngleSpecs;
        IComparer<GmpNode> mobjNodeComparer;
        /// <summary>
        /// When false, CompareNodes maps both nodes through their graph's indexer before passing
        /// them to the comparer.
        /// </summary>
        bool mblnCompareDirect;

        public GdpBlockEmbedder()
        {
            mobjGraph = null;
            mobjBaseEdge = null;
            mblnBaseFlip = false;
            mobjNodeComparer = null;
            // With no comparer set, CompareNodes falls back to comparing SeqId, so this flag has
            // no effect until SetNodeComparer supplies one.
            mblnCompareDirect = true;
            mobjInsertionEdges = null;
            mobjExclusionEdges = null;
            mobjBarrierEdges = null;
            mobjAngleSpecs = null;
            mobjOuterEdge = null;
        }

        public GmpGraph Graph { get { return mobjGraph; } }
        public GmpEdge BaseEdge { get { return mobjBaseEdge; } }
        public bool BaseFlip { get { return mblnBaseFlip; } }
        public GmpEdge OuterEdge { get { return mobjOuterEdge; } }
        public GmpEdgeList InsertionEdges { get { return mobjInsertionEdges; } }
        public GmpEdgeList ExclusionEdges { get { return mobjExclusionEdges; } }
        public GmpEdgeList BarrierEdges { get { return mobjBarrierEdges; } }
        public GmpEdgeMap<GdpAngleLabel> AngleSpecs { get { return mobjAngleSpecs; } }

        /// <summary>
        /// Call this before DoBlockEmbedding, because the comparer is copied into each
        /// CompareArticBlocks when the blocks are sorted.
        /// </summary>
        public void SetNodeComparer(
            IComparer<GmpNode> NodeComparer,
            bool CompareDirect)
        {
            mobjNodeComparer = NodeComparer;
            mblnCompareDirect = CompareDirect;
        }

        public void DoBlockEmbedding(GmpGraph Graph, GmpEdge BaseEdge, bool BaseFlip)
        {
            mobjGraph = Graph;
            mobjBaseEdge = BaseEdge;
            mblnBaseFlip = BaseFlip;

            // set up BAT, sort
            GmpBlockArticTree objBAT = new GmpBlockArticTree(mobjGraph);
            // With a null base edge, the tree keeps its own root block and FindOuterFaceOnBlock
            // falls back to the largest face.
            if (mobjBaseEdge != null)
                objBAT.RootBlock = objBAT.EdgeBlock(mobjBaseEdge);

            // Passing reverse as true negates every comparison, so under an ascending sort a block
            // with more nodes comes before a smaller one.
            foreach (GmpArtic objArtic in objBAT.Artics)
                objArtic.SortBlocks(
                    new CompareArticBlocks(
                        objArtic,
                        mobjNodeComparer,
                        mblnCompareDirect,
                        true));

            // embed BAT
            mobjInsertionEdges = new GmpEdgeList();
            mobjExclusionEdges = new GmpEdgeList();
            mobjBarrierEdges = new GmpEdgeList();
            // Maps each original edge to its ordinal, and the ordinals become the sort key for the
            // graph's edges.
            GmpEdgeMap<int> objEdgeEmbedMap = new GmpEdgeMap<int>();
            // Passed by ref through the recursion so that ordinals are never reused and grow in
            // visiting order.
            int lngEdgeCount = 0;
            EmbedBlockArticTree(
                objBAT.RootBlock,
                null,
                objEdgeEmbedMap,
                ref lngEdgeCount);

            // keep track of which edges we've hidden
            foreach (GmpEdge objOldGraOrigEdge in mobjExclusionEdges)
            {
                // Exclusion edges were deleted from their block graphs before the adjacency walks,
                // so they get ordinals here, after every embedded edge. For example, if the walks
                // used 1 to 10, the first exclusion edge gets 11.
                lngEdgeCount += 1;
                objEdgeEmbedMap[objOldGraOrigEdge] = lngEdgeCount;
            }

            // sort edges to conform to embedding
            mobjGraph.SortEdges(
                new NgDictionaryComparer<GmpEdge, int>(objEdgeEmbedMap));

            // mark angles of edges between blocks
            mobjAngleSpecs = InterBlockEdgeAngles(objBAT);
        }

        /// <summary>
        /// A post-order walk: every block reached through an articulation other than objPrevArtic
        /// is embedded first, so its edges get smaller ordinals than the current block's edges. A
        /// null objPrevArtic marks the root block.
        /// </summary>
        void EmbedBlockArticTree(
            GmpBlock objCurrBlock,
            GmpArtic objPrevArtic,
            GmpEdgeMap<int> objEdgeEmbedMap,
            ref int lngEdgeCount)
        {
            // embed subtrees
            foreach (GmpArtic objSubArtic in objCurrBlock.Artics)
                if (objSubArtic != objPrevArtic)
                    foreach (GmpBlock objSubBlock in objSubArtic.Blocks)
                        if (objSubBlock != objCurrBlock)
                            EmbedBlockArticTree(objSubBlock, objSubArtic, objEdgeEmbedMap, ref lngEdgeCount);

            // make block graph (remembers originals for easy object mapping)
            GmpGraph objBlockGraph = objCurrBlock.MakeGraph();

            // find mpsg of block graph, and remember the embedding edges
            GmpEdgeList objBlockExclusionEdges = EmbedBlockMpsg(objBlockGraph);

            // find outer face
            GmpEdgeList objCurrBlockOuterEdges = FindOuterFaceOnBlock(objBlockGraph, objPrevArtic);

            // if face is not simple, the embedding edges are all exclusions
            bool blnOuterFaceBad = false;
            // The face is treated as simple only if no source node repeats along it. For example,
            // sources a, b, c, b mark the face as bad.
            GmpNodeList objOuterFaceNodeList = new GmpNodeList();
            foreach (GmpEdge objBlockEdge in objCurrBlockOuterEdges)
            {
                GmpNode objNode = objBlockEdge.Source;
                if (objOuterFaceNodeList.Contains(objNode))
                    blnOuterFaceBad = true;
                else
                    objOuterFaceNodeList.AddLast(objNode);
            }
            // For a bad face, the removed edges are only excluded; for a simple face they are also
            // insertions, and the face's edges become barriers.
            if (blnOuterFaceBad)
            {
                foreach (GmpEdge objExclusionEdge in objBlockExclusionEdges)
                    mobjExclusionEdges.AddLast(objExclusionEdge);
            }
                // otherwise, the embedding edges are insertions
            else
            {
                foreach (GmpEdge objExclusionEdge in objBlockExclusionEdges)
                {
                    mobjInsertionEdges.AddLast(objExclusionEdge);
                    mobjExclusionEdges.AddLast(objExclusionEdge);
                }
                foreach (GmpEdge objBlockEdge in objCurrBlockOuterEdges)
                    mobjBarrierEdges.AddLast(objBlockEdge);
            }

            // embed interior edges
            foreach (GmpNode objBlockNode in objBlockGraph.AllNodes)
            {
                // map node

                GmpNode objGraNode = (GmpNode)objBlockGraph[objBlockNode];
                // A null articulation means this node is not a cut node of the block, so its edges
                // are numbered in adjacency order with no face-based start.
                GmpArtic objGraArtic = objCurrBlock.NodeArtic(objGraNode);

                // if this is an interior node, just embed block edges
                if (objGraArtic == null)
                {
                    foreach (GmpEdge objBlockEdge in objBlockNode.AdjEdges)
                    {
                        lngEdgeCount += 1;
                        GmpEdge objOrigEdge = (GmpEdge)objBlockGraph[objBlockEdge];
                        objEdgeEmbedMap[objOrigEdge] = lngEdgeCount;
                    }

                    continue;
                }

                // if we're on the outer face, essentially transfer embedding edges
                if (objOuterFaceNodeList.Contains(objGraNode))
                {
                    // break at the outer edges, remembering orientation
                    if (objGraArtic == objPrevArtic)
                    {
                        // parent must not be on outer face; find the inner edge
                        GmpEdge objInnerBlockOuterEdge = FindOuterEdgeOnNode(
                            objBlockNode,
                            objCurrBlockOuterEdges);
                        // Starts one step back from the outer edge: its face predecessor is
                        // reversed and then used as an entry in this node's cyclic adjacency list.
                        GmpEdge objStart = objInnerBlockOuterEdge.FaceCyclePred.Reversal;

                        // reach around the outside of the block, skipping the parent
                        GmpEdge objBlockEdge = objStart;
                        // Visits each adjacent edge once, stopping when the cyclic walk gets back
                        // to the starting edge; the walk is the same as in the branch below.
                        do
                        {
                            // embed the edge
                            lngEdgeCount += 1;
                            GmpEdge objOrigEdge = (GmpEdge)objBlockGraph[objBlockEdge];
                            objEdgeEmbedMap[objOrigEdge] = lngEdgeCount;

                            // move to the next edge
                            objBlockEdge = objBlockNode.AdjEdges.CyclicSucc(objBlockEdge);
                        } while (objBlockEdge != objStart);
                    }
                        // otherwise, do as before
                    else
                    {
                        // find an outer edge and get the first edge on the outer face from this node
                        GmpEdge objStart = FindOuterEdgeOnNode(
                            objBlockNode, 
                            objCurrBlockOuterEdges);
                        // The walk starts and ends at this edge, so an outer-face articulation's
                        // edges are numbered from the edge that comes before the outer edge on its
                        // face.
                        GmpEdge objFinish = objStart.FaceCyclePred.Reversal;
                        GmpEdge objBlockEdge = objFinish;

                        // reach around the outside of the block, copying the embedding by assigning ordinals
                        do
                        {
                            lngEdgeCount += 1;
                            GmpEdge objOrigEdge = (GmpEdge)objBlockGraph[objBlockEdge];
                            objEdgeEmbedMap[objOrigEdge] = lngEdgeCount;
                            objBlockEdge = objBlockNode.AdjEdges.CyclicSucc(objBlockEdge);
                        } while (objBlockEdge != objFinish);
                    }
                }
                    // if we're not on the outer face, just insert them in a clockwise fashion
                else
                {
                    // Off the outer face, numbering starts from the node's largest face, which is
                    // found by MUtility.MaxFaceOnNode.
                    GmpEdge objStart = MUtility.MaxFaceOnNode(objBlockNode);
                    GmpEdge objFinish = objStart.FaceCyclePred.Reversal;
                    GmpEdge objEdge = objFinish;
                    do
                    {
                        lngEdgeCount += 1;
                        GmpEdge objOrigEdge = (GmpEdge)objBlockGraph[objEdge];
                        objEdgeEmbedMap[objOrigEdge] = lngEdgeCount;
                        objEdge = objBlockNode.AdjEdges.CyclicSucc(objEdge);
                    } while (objEdge != objFinish);
                }
            }

            // release the block graph to help with garbage collection
            objBlockGraph.Clear();
        }

        /// <summary>
        /// Runs GdpPlanarSubGraph2 with Embed on, translates each returned block edge to its
        /// original, and then deletes it. The translation happens first, while the block edge still
        /// exists in the block graph.
        /// </summary>
        private GmpEdgeList EmbedBlockMpsg(GmpGraph objBlockGraph)
        {
            // embed mpsg, remember embedding edges
            GdpPlanarSubGraph2 objMpsg = new GdpPlanarSubGraph2();
            objMpsg.Embed = true;
            GmpEdgeList objEmbEdgeList = objMpsg.DoPlanarSubGraph(objBlockGraph);

            // convert to original graph edges and remove from planar graph
            GmpEdgeList objBlockExclusionEdges = new GmpEdgeList();
            foreach (GmpEdge objBlockEmbEdge in objEmbEdgeList)
            {
                GmpEdge objGraEmbEdge = (GmpEdge)objBlockGraph[objBlockEmbEdge];
                objBlockExclusionEdges.AddLast(objGraEmbEdge);
                objBlockGraph.DeleteEdge(objBlockEmbEdge);
            }

            return objBlockExclusionEdges;
        }

        /// <summary>
        /// Returns the chosen face as original edges in face-cycle order. It starts at the root's
        /// base edge or at the parent articulation's largest face, and follows FaceCycleSucc until
        /// it gets back to the start.
        /// </summary>
        private GmpEdgeList FindOuterFaceOnBlock(GmpGraph objBlockGraph, GmpArtic objPrevArtic)
        {
            GmpEdge objMaxFaceOnBlock = null;

            // if our parent is null, we must be the root; the outer edge is on the graph
            if (objPrevArtic == null)
            {
                // find corresponding block graph edge
                foreach (GmpEdge objBlockGraphEdge in objBlockGraph.AllEdges)
                {
                    GmpEdge objGraEdge = (GmpEdge)objBlockGraph[objBlockGraphEdge];
                    // The block graph's indexer maps back to original edges, so the base edge is
                    // found by matching originals.
                    if (objGraEdge == mobjBaseEdge)
                    {
                        objMaxFaceOnBlock = objBlockGraphEdge;
                        break;
                    }
                }

                // fall back to largest face
                if (objMaxFaceOnBlock == null)
                    objMaxFaceOnBlock = MUtility.MaxFaceOnGraph(objBlockGraph);
                else if (
                    MUtility.FaceCycleLength(objMaxFaceOnBlock) 
                    < MUtility.FaceCycleLength(objMaxFaceOnBlock.Reversal))
                    objMaxFaceOnBlock = objMaxFaceOnBlock.Reversal;

                // The flip is applied after the length choice, so with a base edge a flip picks
                // the shorter or equal side.
                if (mblnBaseFlip)
                    objMaxFaceOnBlock = objMaxFaceOnBlock.Reversal;

                // return in original graph edge list
                mobjOuterEdge = (GmpEdge)objBlockGraph[objMaxFaceOnBlock];
            }
                // otherwise, go through the nodes in the blocks and find an edge
                // on the face where the ancestor node resides
            else
            {
                // For a non-root block, the face used is the largest face at the block node that
                // maps to the parent articulation's node.
                GmpNode objGraNode = objPrevArtic.Node;
                foreach (GmpNode objBlockNode in objBlockGraph.AllNodes)
                {
                    GmpNode objNode = (GmpNode)objBlockGraph[objBlockNode];
                    if (objNode == objGraNode)
                    {
                        objMaxFaceOnBlock = MUtility.MaxFaceOnNode(objBlockNode);
                        break;
                    }
                }
            }

            // return whole face in original graph edge list
            GmpEdgeList objFaceInGraEdges = new GmpEdgeList();
            GmpEdge objBlockEdge = objMaxFaceOnBlock;
            do
            {
                GmpEdge objGraEdge = (GmpEdge)objBlockGraph[objBlockEdge];
                objFaceInGraEdges.AddLast(objGraEdge);
                objBlockEdge = objBlockEdge.FaceCycleSucc;
            } while (objBlockEdge != objMaxFaceOnBlock);

            return objFaceInGraEdges;
        }

        /// <summary>
        /// Returns the first block edge at this node whose original is in objOuterEdges, or null if
        /// none matches; Contains scans the list.
        /// </summary>
        private GmpEdge FindOuterEdgeOnNode(
            GmpNode objBlockNode, 
            GmpEdgeList objOuterEdges)
        {
            GmpGraph objBlockGraph = objBlockNode.Graph;
            foreach (GmpEdge objBlockEdge in objBlockNode.AdjEdges)
            {
                GmpEdge objGraEdge = (GmpEdge)objBlockGraph[objBlockEdge];
                if (objOuterEdges.Contains(objGraEdge))
                    return objBlockEdge;
            }
            return null;
        }

        /// <summary>
        /// Hides the exclusion edges so that adjacency at articulation nodes holds only embedded
        /// edges. It then collects edges that lie between two non-parent blocks and restores the
        /// hidden edges before returning.
        /// </summary>
        private GmpEdgeMap<GdpAngleLabel> InterBlockEdgeAngles(GmpBlockArticTree objBAT)
        {
            // need to knock out cut node edges to get edge sequences right
            mobjGraph.HideEdges(mobjExclusionEdges);

            // find out which edges cross block boundaries
            GmpEdgeList objInterBlockEdges = new GmpEdgeList();
            foreach (GmpArtic objArtic in objBAT.Artics)
            {
                // Articulations with fewer than three blocks are skipped.
                if (objArtic.BlockCount >= 3)
                {
                    INgCursor<GmpEdge> objEdgeCursor = objArtic.Node.AdjEdges;
                    GmpBlock objParentBlock = objArtic.ParentBlock;
                    GmpEdge objStartEdge = objEdgeCursor.First;
                    GmpBlock objPrevEdgeBlock = objBAT.EdgeBlock(objStartEdge);
                    // Each pass compares one consecutive pair of edges in cyclic order, including
                    // the pair that wraps from the last edge to First. For example, with blocks P,
                    // X, X, Y, P around the node, only the last X edge is recorded.
                    do
                    {
                        GmpEdge objCurrEdge = objEdgeCursor.CyclicSucc(objStartEdge);
                        GmpBlock objCurrEdgeBlock = objBAT.EdgeBlock(objCurrEdge);
                        if (
                            objPrevEdgeBlock != objCurrEdgeBlock
                            && objPrevEdgeBlock != objParentBlock
                            && objCurrEdgeBlock != objParentBlock)
                        {
                            // Records the earlier edge of the pair, the one on the boundary where
                            // the block changes.
                            objInterBlockEdges.AddLast(objStartEdge);
                        }
                        objStartEdge = objCurrEdge;
                        objPrevEdgeBlock = objCurrEdgeBlock;
                    } while (objStartEdge != objEdgeCursor.First);
                }
            }

            // mark these edges as small angle
            GmpEdgeMap<GdpAngleLabel> objInterBlockEdgeAngles = new GmpEdgeMap<GdpAngleLabel>();
            // Only the recorded edges get a label; any other edge has no entry in the map.
            foreach (GmpEdge objInterBlockEdge in objInterBlockEdges)
                objInterBlockEdgeAngles[objInterBlockEdge] = GdpAngleLabel.Small;

            // restore these edges to visibility
            mobjGraph.RestoreEdges(mobjExclusionEdges);

            // The hidden exclusion edges are restored before this map is returned.
            return objInterBlockEdgeAngles;
        }

        /// <summary>
        /// Orders blocks that meet at one articulation by node count, then by the largest
        /// BeyondCount among their other articulations, and finally by the node that follows the
        /// pivot in each block's node sequence. The reverse flag negates the final result.
        /// </summary>
        class CompareArticBlocks : IComparer<GmpBlock>
        {
            GmpArtic mobjPivotArtic;
            GmpNode mobjPivotNode;
            IComparer<GmpNode> mobjNodeComparer;
            bool mblnCompareDirect;
            bool mblnReverse;

            public CompareArticBlocks(
                GmpArtic objArtic,
                IComparer<GmpNode> objNodeComparer,
                bool blnCompareDirect,
                bool blnReverse)
            {
                mblnCompareDirect = blnCompareDirect;
                mblnReverse = blnReverse;

                mobjPivotArtic = objArtic;
                mobjPivotNode = objArtic.Node;
                mobjNodeComparer = objNodeComparer;
            }

            public int Compare(GmpBlock objBlockA, GmpBlock objBlockB)
            {
                // Any exception thrown while comparing leaves the result at 0, so that pair is
                // treated as equal.
                int lngReturn = 0;
                try
                {
                    // compare block sizes
                    if (objBlockA.NodeCount < objBlockB.NodeCount)
                        lngReturn = -1;
                    else if (objBlockA.NodeCount > objBlockB.NodeCount)
                        lngReturn = 1;
                    else
                    {
                        int lngMaxBeyondPivotCountA = MaxBeyondPivotCount(objBlockA);
                        int lngMaxBeyondPivotCountB = MaxBeyondPivotCount(objBlockB);
                        if (lngMaxBeyondPivotCountA < lngMaxBeyondPivotCountB)
                            lngReturn = -1;
                        else if (lngMaxBeyondPivotCountA > lngMaxBeyondPivotCountB)
                            lngReturn = 1;
                        else
                        {
                            // tie-break with next nodes, compare on node seq
                            GmpNode objNodeA = objBlockA.Nodes.CyclicSucc(mobjPivotNode);
                            GmpNode objNodeB = objBlockB.Nodes.CyclicSucc(mobjPivotNode);
                            lngReturn = CompareNodes(objNodeA, objNodeB);
                        }
                    }

                    if (mblnReverse)
                        lngReturn = -lngReturn;
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                    lngReturn = 0;
                }
                return lngReturn;
            }

            /// <summary>
            /// Without a comparer, nodes are ordered by SeqId. With one, the nodes are compared as
            /// given, or mapped through objNodeA's graph indexer when compare-direct is false.
            /// </summary>
            private int CompareNodes(GmpNode objNodeA, GmpNode objNodeB)
            {
                int returnValue = 0;

                if (mobjNodeComparer == null)
                {
                    if (objNodeA.SeqId < objNodeB.SeqId)
                        returnValue = -1;
                    else if (objNodeA.SeqId > objNodeB.SeqId)
                        returnValue = 1;
                    else
                        returnValue = 0;
                }
                else
                {
                    GmpNode objPreNodeA = objNodeA;
                    GmpNode objPreNodeB = objNodeB;
                    if (!mblnCompareDirect)
                    {
                        GmpGraph objGraphA = objNodeA.Graph;
                        objPreNodeA = (GmpNode)objGraphA[objNodeA];
                        // Both nodes are mapped through objNodeA's graph.
                        objPreNodeB = (GmpNode)objGraphA[objNodeB];
                    }

                    returnValue = mobjNodeComparer.Compare(
                        objPreNodeA,
                        objPreNodeB);
                }

                return returnValue;
            }

            /// <summary>
            /// Returns the largest BeyondCount among the block's articulations other than the
            /// pivot, or 0 if it has none. For example, other articulations with counts 4 and 7
            /// give 7.
            /// </summary>
            private int MaxBeyondPivotCount(GmpBlock objBlock)
            {
                int lngMaxBeyondPivotCount = 0;
                foreach (GmpArtic objArtic in objBlock.Artics)
                    if (objArtic != mobjPivotArtic)
                        if (objArtic.BeyondCount > lngMaxBeyondPivotCount)
                            lngMaxBeyondPivotCount = objArtic.BeyondCount;
                return lngMaxBeyondPivotCount;
            }
        }

    }
}
