/*
 * The two-dimensional form of NBodyForce: a quadtree of NBodyForceCell2D cells, each splitting its
 * square in four. Init must run before GetForce on each step. It fits a square around the current
 * locations, inserts every item, then works out each cell's mass, center of mass and mean item
 * size. GetForce then walks the tree for one item and hands far cells, or single nearby items, to
 * the interaction callback. Cells are recycled through a pool, so each rebuild reuses earlier nodes.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    public class NBodyForce2D : Force
    {
        // parameters
        ForceSimulator mForceSimulator;
        /// <summary>
        /// Called with an item and a cell, and adds that cell's effect to the item's force.
        /// </summary>
        ItemQTNodeAction mCalculateInteraction;
        /// <summary>
        /// A cell counts as one body when its size divided by its distance is below theta. Theta is
        /// kept squared so the test can use squared distances.
        /// </summary>
        double mTheta;
        double mThetaSquared;

        // tree variables
        QuadTreeNode mRootNode;
        QuadTreeNodeFactory mNodeFactory;

        /// <summary>
        /// A non-positive theta selects 0.7.
        /// </summary>
        public NBodyForce2D(ForceSimulator fsim, double theta, ItemQTNodeAction interaction)
        {
            mForceSimulator = fsim;
            mTheta = (theta > 0 ? theta : 0.7);
            mThetaSquared = mTheta * mTheta;
            mCalculateInteraction = interaction;
            mNodeFactory = new QuadTreeNodeFactory();
            mRootNode = mNodeFactory.GetTreeNode();
        }

        public override void Init()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (ForceItem item in mForceSimulator.Items)
            {
                double x = item.Location[0];
                double y = item.Location[1];
                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (y < minY) minY = y;
                if (y > maxY) maxY = y;
            }

            // Widens the box to a square on the larger range, so the cell size is one number. Items
            // all at one point would give a square of size 0, whose quarter points are its middle
            // and never part two items; a unit square is taken instead.
            double r = Math.Max(maxX - minX, maxY - minY);
            if (r == 0) r = 1;

            ClearHelper(mRootNode);
            mRootNode = mNodeFactory.GetTreeNode(minX, minY, minX + r, minY + r);
            foreach (ForceItem item in mForceSimulator.Items) Insert(item, mRootNode);
            CalculateMass(mRootNode);
        }

        /// <summary>
        /// Returns a node and its whole subtree to the pool, children first.
        /// </summary>
        void ClearHelper(QuadTreeNode node)
        {
            for (int i = 0; i < 4; i++)
            {
                if (node.children[i] != null)
                {
                    ClearHelper(node.children[i]);
                }
            }

            mNodeFactory.Reclaim(node);
        }

        /// <summary>
        /// An inner cell passes the item down. An occupied leaf splits, moving its item and the new
        /// one into children. An empty leaf just stores the item. Leaves smaller than 0.01 stop
        /// splitting and put the two items into different children whatever their locations.
        /// </summary>
        void Insert(ForceItem p, QuadTreeNode n)
        {
            if (n.hasChildren)
            {
                InsertHelper(p, p.Location[0], p.Location[1], n);
            }
            else if (n.value != null)
            {
                ForceItem np = n.value;
                n.value = null;
                if (n.CellSize < 0.01)
                {
                    // The quarter and three-quarter points land in opposite children.
                    InsertHelper(np, 0.75 * n.minX + 0.25 * n.maxX, 0.75 * n.minY + 0.25 * n.maxY, n);
                    InsertHelper(p, 0.25 * n.minX + 0.75 * n.maxX, 0.25 * n.minY + 0.75 * n.maxY, n);
                }
                else
                {
                    InsertHelper(np, np.Location[0], np.Location[1], n);
                    InsertHelper(p, p.Location[0], p.Location[1], n);
                }
            }
            else
            {
                n.value = p;
            }
        }

        /// <summary>
        /// Passes p to the child quarter holding (x, y): bit 0 of the index is set above the middle
        /// in x, bit 1 above the middle in y.
        /// </summary>
        void InsertHelper(ForceItem p, double x, double y, QuadTreeNode n)
        {
            double minX = n.minX, minY = n.minY, maxX = n.maxX, maxY = n.maxY;
            double splitX = (minX + maxX) / 2;
            double splitY = (minY + maxY) / 2;
            int i = 0;
            if (x > splitX) { minX = splitX; i += 1; } else { maxX = splitX; }
            if (y > splitY) { minY = splitY; i += 2; } else { maxY = splitY; }

            if (n.children[i] == null)
            {
                n.children[i] = mNodeFactory.GetTreeNode(minX, minY, maxX, maxY);
                n.hasChildren = true;
            }

            Insert(p, n.children[i]);
        }

        /// <summary>
        /// Center of mass is the mass-weighted mean of the children and the cell's own item. Size
        /// is the count-weighted mean of item sizes.
        /// </summary>
        void CalculateMass(QuadTreeNode node)
        {
            node.mass = 0;
            node.count = 0;
            for (int d = 0; d < 2; d++)
            {
                node.com[d] = 0;
                node.size[d] = 0;
            }

            for (int ic = 0; ic < 4; ic++)
            {
                QuadTreeNode child = node.children[ic];
                if (child != null)
                {
                    CalculateMass(child);
                    node.mass += child.mass;
                    node.count += child.count;
                    for (int d = 0; d < 2; d++)
                    {
                        node.com[d] += child.mass * child.com[d];
                        node.size[d] += child.count * child.size[d];
                    }
                }
            }

            if (node.value != null)
            {
                node.mass += node.value.Mass;
                node.count += 1;
                for (int d = 0; d < 2; d++)
                {
                    node.com[d] += node.value.Mass * node.value.Location[d];
                    node.size[d] += node.value.Size[d];
                }
            }

            for (int d = 0; d < 2; d++)
            {
                node.com[d] /= node.mass;
                node.size[d] /= node.count;
            }
        }

        public override void GetForce(ForceItem item)
        {
            ForceHelper(item, mRootNode);
        }

        /// <summary>
        /// The interaction applies directly when the cell is a leaf holding another item, or when
        /// cell size squared is below distance squared times theta squared. An item's own leaf
        /// fails both tests, so it never acts on itself. Otherwise the walk descends.
        /// </summary>
        void ForceHelper(ForceItem item, QuadTreeNode node)
        {
            double dx = node.com[0] - item.Location[0];
            double dy = node.com[1] - item.Location[1];
            double r = dx * dx + dy * dy;
            double v = node.CellSize * node.CellSize;

            if (!node.hasChildren && !Object.ReferenceEquals(node.value, item) || v < r * mThetaSquared)
            {
                mCalculateInteraction(item, node);
                return;
            }
            for (int i = 0; i < 4; i++)
            {
                if (node.children[i] != null)
                {
                    ForceHelper(item, node.children[i]);
                }
            }
        }

        /// <summary>
        /// Quadtree cell with its square bounds and one child slot per quarter. hasChildren marks
        /// that a slot is in use.
        /// </summary>
        sealed class QuadTreeNode : NBodyForceCell2D
        {
            public double minX, minY, maxX, maxY;
            public bool hasChildren;
            public QuadTreeNode[] children = new QuadTreeNode[4];

            public double CellSize { get { return maxX - minX; } }

            /// <summary>
            /// Zeroes every value, bound and child slot so a pooled node comes back as an empty leaf.
            /// </summary>
            public void Reset()
            {
                mass = 0;
                count = 0;
                value = null;
                com[0] = com[1] = 0;
                size[0] = size[1] = 0;
                minX = minY = maxX = maxY = 0;
                hasChildren = false;
                for (int i = 0; i < 4; i++)
                {
                    children[i] = null;
                }
            }
        }

        // storage for QuadTreeNode objects to support reuse
        sealed class QuadTreeNodeFactory
        {
            /// <summary>
            /// Reclaimed nodes beyond this many are not kept in the pool.
            /// </summary>
            int mMaxNodes = 50000;
            List<QuadTreeNode> mNodes = new List<QuadTreeNode>();

            public QuadTreeNode GetTreeNode(double minX, double minY, double maxX, double maxY)
            {
                QuadTreeNode node = GetTreeNode();
                node.minX = minX;
                node.minY = minY;
                node.maxX = maxX;
                node.maxY = maxY;
                return node;
            }

            /// <summary>
            /// Reuses the most recently reclaimed node, or makes a new one when the pool is empty.
            /// </summary>
            public QuadTreeNode GetTreeNode()
            {
                if (mNodes.Count > 0)
                {
                    int lastIndex = mNodes.Count - 1;
                    QuadTreeNode node = mNodes[lastIndex];
                    NgList.RemoveAt(mNodes, lastIndex);
                    return node;
                }
                return new QuadTreeNode();
            }

            public void Reclaim(QuadTreeNode node)
            {
                node.Reset();
                if (mNodes.Count < mMaxNodes)
                {
                    mNodes.Add(node);
                }
            }
        }
    }
}
