using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    /// <summary>
    /// Reorders one free layer by barycentre against its fixed neighbour layer while locked nodes
    /// keep their relative order. Node records are reused between calls, so a layer may hold at
    /// most MaxLayerNodes nodes.
    /// </summary>
    class GdpConstrainedCrossingReduction : IGdpTwoLayerCrossMinModule
    {
        // The hierarchy object
        GdpHierarchy mHierarchy;

        // Array of node records used during ordering process
        List<NodeRecord> mNodeRecordArray;

        // Array of available node positions
        GmpNode[] mNodeSequence;

        // Stack of unused linked list items
        NgLinkedList<GmpNode> mListItemPool;
        
        // Get an unused linked list item from the pool
        NgLinkedListNode<GmpNode> GetListItemFromPool(GmpNode v)
        {
            // When the pool is empty a fresh item is made by adding v and then taking that same
            // item straight back out, so the caller always gets a detached item.
            if (mListItemPool.Count == 0)
            {
                mListItemPool.AddFirst(v);
            }
            NgLinkedListNode<GmpNode> item = mListItemPool.First;
            item.Value = v;
            mListItemPool.RemoveFirst();
            return item;
        }

        // Return a linked list item to the pool
        void ReturnListItemToPool(NgLinkedListNode<GmpNode> item)
        {
            // The node reference is cleared so a pooled item does not keep a graph node alive.
            item.Value = null;
            mListItemPool.AddFirst(item);
        }

        public GdpHierarchy Hierarchy
        {
            get { return mHierarchy; }
        }

        public GdpConstrainedCrossingReduction(GdpHierarchy Hierarchy)
        {
            mHierarchy = Hierarchy;
            mListItemPool = new NgLinkedList<GmpNode>();
            // One record per possible layer slot is built up front, so DoCommand allocates no
            // records per call.
            mNodeRecordArray
                = NgArray.CreateArrayList<NodeRecord>(mHierarchy.MaxLayerNodes, null);
            for (int i = 0; i < mHierarchy.MaxLayerNodes; i++)
            {
                mNodeRecordArray[i] = new NodeRecord();
            }
            mNodeSequence = new GmpNode[mHierarchy.MaxLayerNodes];
        }

        #region IGdpTwoLayerCrossMinModule Members

        /// <summary>
        /// Order matters. Records must exist before constraints adjust barycentres, and sorting
        /// must follow constraints so that merged records carry their final values.
        /// </summary>
        public void DoCommand(GdpLayer freeLayer, GdpHierarchyDirection fixedDir)
        {
            int sortableCount, nonSortableCount;
            bool anyConstraints
                = BuildNodeRecords(freeLayer, fixedDir, out sortableCount, out nonSortableCount);
            if (anyConstraints) ProcessConstraints(
                freeLayer, ref sortableCount, ref nonSortableCount);
            // Zero-degree records have barycentre -1 and sort first. Records emptied by merging
            // have positive infinity and sort last, beyond sortableCount.
            NgList.Sort(mNodeRecordArray, 0, freeLayer.Length, new NgComparer<NodeRecord>());
            GeneratePositions(freeLayer, sortableCount, nonSortableCount);
        }

        #endregion

        // Build an array of node records to be sorted.
        bool BuildNodeRecords
            (GdpLayer freeLayer, GdpHierarchyDirection fixedDir, 
            out int sortableCount, out int nonSortableCount)
        {
            // Fixed positions are converted to 0-based here, so every real barycentre is at least
            // 0 and stays above the -1 marker used for nodes without edges.
            GdpLayer fixedLayer = freeLayer.AdjLayer(fixedDir);
            sortableCount = 0;
            nonSortableCount = 0;
            bool anyConstraints = false;
            for (int i = 0; i < freeLayer.Length; i++)
            {
                GmpNode freeNode = freeLayer.Node(i + 1);
                IEnumerable<GmpEdge> freeNodeEdges = freeLayer.AdjEdges(freeNode, fixedDir);
                int degree = 0;
                double barycentre = 0;
                foreach (GmpEdge fixedEdge in freeNodeEdges)
                {
                    degree++;
                    GmpNode fixedNode = fixedEdge.Opposite(freeNode);
                    // Example: neighbours at 1-based positions 2 and 5 give 1 + 4 = 5, which
                    // averages to a barycentre of 2.5.
                    int fixedNodePos = fixedLayer.NodePos(fixedNode) - 1;
                    barycentre += fixedNodePos;
                }
                // A node with no edges to the fixed layer is non-sortable. Unless it is locked, it
                // keeps its current slot in GeneratePositions.
                if (degree == 0)
                {
                    nonSortableCount++;
                    barycentre = -1;
                }
                else
                {
                    sortableCount++;
                    barycentre /= degree;
                }
                NodeRecord nodeRecord = mNodeRecordArray[i];
                // Each record starts with exactly one node in its list. CheckConstraints may later
                // append more.
                NgLinkedListNode<GmpNode> item = GetListItemFromPool(freeNode);
                nodeRecord.AddFirst(item);
                nodeRecord.Barycentre = barycentre;
                nodeRecord.Degree = degree;
                nodeRecord.Position = i;
                bool isLocked = mHierarchy.GetNodeLock(freeNode);
                nodeRecord.Locked = isLocked;
                anyConstraints |= isLocked;
            }
            return anyConstraints;
        }

        // Adjust the order to satisfy constraints
        void ProcessConstraints
            (GdpLayer freeLayer, ref int sortableCount, ref int nonSortableCount)
        {
            // k1 = -1 means there is no locked node with edges before the current one.
            // InterpolateBarycentre then copies from k2.
            int k1 = -1;
            int k2 = FindNextNonSlackLockedNode(k1, freeLayer);
            // If no locked node has edges, zero-degree locked nodes are left unplaced and stay in
            // their own slots.
            if (k2 == -1)
            {
                return;
            }
            // Assign non-slack nodes to above or below lower locked node
            for (int i = 0; i < freeLayer.Length; i++)
            {
                NodeRecord nodeRecord = mNodeRecordArray[i];
                // A locked node with no edges gets a barycentre interpolated from the locked nodes
                // with edges on either side of it. It then becomes sortable, so it is placed
                // between them.
                if (nodeRecord.Locked && nodeRecord.Degree == 0)
                {
                    nodeRecord.Barycentre = InterpolateBarycentre(i, k1, k2);
                    nonSortableCount--;
                    sortableCount++;
                }
                // k2 advances only after slot k2 itself is processed, so nodes after it
                // interpolate against the new pair.
                if (i == k2)
                {
                    k1 = k2;
                    k2 = FindNextNonSlackLockedNode(k1, freeLayer);
                }
            }
            // Merge nodes between each locked node pair
            CheckConstraints(freeLayer, ref sortableCount);
        }

        // Check consecutive locked node records for constraint satisfaction
        // Merge nodes where some constraint is violated
        void CheckConstraints(GdpLayer freeLayer, ref int sortableCount)
        {
            // Each locked record is compared with the next unmerged one. k1 stays put after a
            // merge, so a run of out-of-order locks is folded into a single record.
            int k1 = FindNextLockedNode(-1, freeLayer);
            if (k1 == -1)
            {
                return;
            }
            NodeRecord nodeRecord1 = mNodeRecordArray[k1];
            // Merge next node record into first if barycentres crossing
            for (int k2 = FindNextLockedNode(k1, freeLayer); 
                k2 != -1; k2 = FindNextLockedNode(k2, freeLayer))
            {
                NodeRecord nodeRecord2 = mNodeRecordArray[k2];
                // Equal barycentres also merge, because the tie-break on Position would still
                // order them, but a merged record guarantees the order regardless of later ties.
                if (nodeRecord1.Barycentre >= nodeRecord2.Barycentre)
                {
                    // Merge node lists and degees, discard node record 2
                    double b1 = nodeRecord1.Barycentre;
                    int d1 = nodeRecord1.Degree;
                    double b2 = nodeRecord2.Barycentre;
                    int d2 = nodeRecord2.Degree;
                    // Degree-weighted mean. Example: b1=3 with d1=1 and b2=1 with d2=3 gives
                    // (3+3)/4 = 1.5. A zero-degree locked record keeps its interpolated
                    // barycentre, and if both degrees are 0 the plain mean is used.
                    nodeRecord1.Barycentre = (d1 + d2 == 0)
                        ? (b1 + b2) / 2 : (d1 * b1 + d2 * b2) / (d1 + d2);
                    nodeRecord1.Degree = d1 + d2;
                    nodeRecord2.Barycentre = double.PositiveInfinity;
                    nodeRecord2.Degree = 0;
                    // Record 2's nodes are appended after record 1's, so the locked order is kept
                    // inside the merged record.
                    while (nodeRecord2.NodeCount > 0)
                    {
                        NgLinkedListNode<GmpNode> item = nodeRecord2.PopFirst();
                        nodeRecord1.AddLast(item);
                    }
                    // The emptied record still holds infinity, so it sorts past the sortable range
                    // and is never read.
                    sortableCount--;
                }
                else
                {
                    k1 = k2;
                }
            }
        }

        // Find the position of the next node record with active lock
        // But not a slack node
        int FindNextNonSlackLockedNode(int k1, GdpLayer freeLayer)
        {
            for (int pos = k1 + 1; pos < freeLayer.Length; pos++)
            {
                NodeRecord nodeRecord = mNodeRecordArray[pos];
                if (nodeRecord.Locked && nodeRecord.Degree != 0)
                {
                    return pos;
                }
            }
            return -1;
        }

        // Find the position of the next node record with active lock
        int FindNextLockedNode(int k1, GdpLayer freeLayer)
        {
            for (int pos = k1 + 1; pos < freeLayer.Length; pos++)
            {
                if (mNodeRecordArray[pos].Locked)
                {
                    return pos;
                }
            }
            return -1;
        }

        // Interpolate between barycentres of two locked nodes
        double InterpolateBarycentre(int k, int k1, int k2)
        {
            if (k1 < 0)
            {
                return mNodeRecordArray[k2].Barycentre;
            }
            if (k2 < 0)
            {
                return mNodeRecordArray[k1].Barycentre;
            }
            NodeRecord nodeRecord1 = mNodeRecordArray[k1];
            double p1 = nodeRecord1.Position;
            double b1 = nodeRecord1.Barycentre;
            NodeRecord nodeRecord2 = mNodeRecordArray[k2];
            double p2 = nodeRecord2.Position;
            double b2 = nodeRecord2.Barycentre;
            double pk = mNodeRecordArray[k].Position;
            // Linear interpolation by original slot. Example: p1=0, b1=2, p2=4, b2=6 and pk=1 give
            // (3*2 + 1*6)/4 = 3.
            double bk = ((p2 - pk) * b1 + (pk - p1) * b2) / (p2 - p1);
            return bk;
        }

        // Generate an array of free node positions in the order indicated by 
        // the node records array
        void GeneratePositions(GdpLayer freeLayer, int sortableCount, int nonSortableCount)
        {
            // Clear the node sequence array
            int i;
            for (i = 0; i < freeLayer.Length; i++)
            {
                mNodeSequence[i] = null;
            }
            // Fill the node sequence array with nodes in the correct order
            // But first process the zero-degree nodes
            for (i = 0; i < nonSortableCount; i++)
            {
                NodeRecord nodeRecord = mNodeRecordArray[i];
                int pos = nodeRecord.Position;
                NgLinkedListNode<GmpNode> item = nodeRecord.PopFirst();
                GmpNode freeNode = item.Value;
                mNodeSequence[pos] = freeNode;
                ReturnListItemToPool(item);
            }
            // Process the sortable nodes. Skip over reserved positions.
            int index = 0;
            for (i = nonSortableCount; i < nonSortableCount + sortableCount; i++)
            {
                NodeRecord nodeRecord = mNodeRecordArray[i];
                // If count in record > 1, put them all in order
                while (nodeRecord.NodeCount > 0)
                {
                    // Skips slots already taken by non-sortable nodes.
                    while (mNodeSequence[index] != null)
                    {
                        index++;
                    }
                    NgLinkedListNode<GmpNode> item = nodeRecord.PopFirst();
                    GmpNode freeNode = item.Value;
                    mNodeSequence[index++] = freeNode;
                    ReturnListItemToPool(item);
                }
            }
            // Update the free layer
            freeLayer.SetNodePos(mNodeSequence);
        }

        // A record summarising node information for ordering processes
        class NodeRecord : IComparable<NodeRecord>
        {
            public double Barycentre;
            public int Degree;
            public int Position;
            public bool Locked;
            private NgLinkedList<GmpNode> mNodeList;
            public int NodeCount { get { return mNodeList.Count; } }
            public void AddFirst(NgLinkedListNode<GmpNode> listItem)
            {
                mNodeList.AddFirst(listItem);
            }
            public void AddLast(NgLinkedListNode<GmpNode> listItem)
            {
                mNodeList.AddLast(listItem);
            }
            public NgLinkedListNode<GmpNode> PopFirst()
            {
                NgLinkedListNode<GmpNode> item = mNodeList.First;
                mNodeList.RemoveFirst();
                return item;
            }
            public NodeRecord()
            {
                mNodeList = new NgLinkedList<GmpNode>();
                Degree = 0;
                Barycentre = 0;
                Position = 0;
                Locked = false;
            }

            #region IComparable<NodeRecord> Members

            public int CompareTo(NodeRecord other)
            {
                // Ties are broken by original position, which keeps the sort stable and
                // deterministic.
                int order = this.Barycentre.CompareTo(other.Barycentre);
                if (order == 0)
                {
                    order = this.Position.CompareTo(other.Position);
                }
                return order;
            }

            #endregion
        }
    }
}
