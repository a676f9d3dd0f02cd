/*
 * Approximates the interaction of every force item with all the others using a tree of cells,
 * where each cell splits space in half along every dimension into 2^d children. Init must run
 * before GetForce on each step. It fits a cube around the current locations, inserts every item,
 * then works out each cell's mass, center of mass and mean item size. GetForce then walks the tree
 * for one item and hands far cells, or single nearby items, to the interaction callback. Cells are
 * recycled through a pool, so each rebuild reuses earlier nodes.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    public class NBodyForce : Force
    {
        // parameters
        ForceSimulator mForceSimulator;
        /// <summary>
        /// Called with an item and a cell, and adds that cell's effect to the item's force.
        /// </summary>
        ItemCellAction mCalculateInteraction;
        /// <summary>
        /// A cell counts as one body when its size divided by its distance is below theta. Theta is
        /// kept squared so the test can use squared distances.
        /// </summary>
        double mTheta;
        double mThetaSquared;

        // tree variables
        TreeNode mRootNode;
        TreeNodeFactory mNodeFactory;

        public double Theta { get { return mTheta; } }

        public NBodyForce(ForceSimulator fsim, ItemCellAction interaction)
            : this(fsim, -1, interaction)
        {
        }
        System.Random mRandom = new Random(12345678);
        /// <summary>
        /// A non-positive theta selects 0.7, lowered to 0.5 for three dimensions.
        /// </summary>
        public NBodyForce(ForceSimulator fsim, double theta, ItemCellAction interaction)
        {
            mForceSimulator = fsim;
            if (theta > 0)
                mTheta = theta;
            else
            {
                mTheta = 0.7;
                if (fsim.Dimensions == 2) mTheta = 0.7;
                if (fsim.Dimensions == 3) mTheta = 0.5;
            }
            mThetaSquared = mTheta * mTheta;
            mCalculateInteraction = interaction;
            mNodeFactory = new TreeNodeFactory(fsim.Dimensions);
            mRootNode = mNodeFactory.GetTreeNode();
        }

        public override void Init()
        {
            Clear();
            int dimensionality = mForceSimulator.Dimensions;
            double[] min = new double[dimensionality];
            double[] max = new double[dimensionality];

            for (int d = 0; d < dimensionality; d++)
            {
                min[d] = double.MaxValue;
                max[d] = double.MinValue;
            }

            foreach (ForceItem item in mForceSimulator.Items)
            {
                for (int d = 0; d < dimensionality; d++)
                {
                    double v = item.Location[d];
                    if (v < min[d])
                    {
                        min[d] = v;
                    }
                    if (v > max[d])
                    {
                        max[d] = v;
                    }
                }
            }

            // Widens the box to a cube on the largest range, because CellSize reads only the first
            // dimension and needs every side equal.
            double r = 0;
            for (int d = 0; d < dimensionality; d++)
            {
                r = Math.Max(r, max[d] - min[d]);
            }
            for (int d = 0; d < dimensionality; d++)
            {
                max[d] = min[d] + r;
            }

            SetRoot(min, max);
            foreach (ForceItem item in mForceSimulator.Items) Insert(item);
            CalculateMass(mRootNode);
        }

        void SetRoot(double[] min, double[] max)
        {
            ClearHelper(mRootNode);
            mRootNode = mNodeFactory.GetTreeNode(min, max);
        }

        void Clear()
        {
            ClearHelper(mRootNode);
            mRootNode = mNodeFactory.GetTreeNode();
        }

        /// <summary>
        /// Returns a node and its whole subtree to the pool, children first.
        /// </summary>
        void ClearHelper(TreeNode node)
        {
            for (int i = 0; i < node.children.Length; i++)
            {
                if (node.children[i] != null)
                {
                    ClearHelper(node.children[i]);
                }
            }

            mNodeFactory.Reclaim(node);
        }

        void Insert(ForceItem item)
        {
            try { Insert(item, mRootNode); } catch (StackOverflowException) { }
        }
        /// <summary>
        /// An inner cell passes the item down. An occupied leaf splits, moving its item and the new
        /// one into children. An empty leaf just stores the item. Leaves smaller than 0.01 stop
        /// splitting, since two items that close could need many levels before they land apart.
        /// </summary>
        void Insert(ForceItem p, TreeNode n)
        {
            if (n.hasChildren)
            {
                InsertHelper(p, n);
            }
            else if (n.value != null)
            {
                if (n.CellSize < 0.01)
                {
                    InsertCoincident(p, n);
                }
                else
                {
                    ForceItem np = n.value;
                    n.value = null;
                    InsertHelper(np, n);
                    InsertHelper(p, n);
                }
            }
            else
            {
                n.value = p;
            }
        }

        void InsertHelper(ForceItem p, TreeNode n)
        {
            // GetIndex narrows the bounds it is given to the chosen child, so it gets copies and
            // the parent's bounds stay intact.
            double[] min = (double[])n.min.Clone();
            double[] max = (double[])n.max.Clone();

            int i = GetIndex(p.Location, min, max);

            if (n.children[i] == null)
            {
                n.children[i] = mNodeFactory.GetTreeNode(min, max);
                n.hasChildren = true;
            }

            Insert(p, n.children[i]);
        }

        /// <summary>
        /// Bit d of the index is set when p lies above the midpoint in dimension d, and min or max
        /// moves to that midpoint. In 2D with bounds (0, 0) to (8, 8), point (6, 2) gives index 1
        /// and child bounds (4, 0) to (8, 4).
        /// </summary>
        int GetIndex(double[] p, double[] min, double[] max)
        {
            int dimension = p.Length;
            int index = 0;
            int b = 1;
            for (int d = 0; d < dimension; d++)
            {
                double split = (min[d] + max[d]) / 2;
                if (p[d] > split)
                {
                    min[d] = split;
                    index += b;
                }
                else
                {
                    max[d] = split;
                }
                b *= 2;
            }
            return index;
        }

        static bool IsSameLocation(ForceItem item1, ForceItem item2)
        {
            int dimensionality = item1.Dimensions;
            for (int d = 0; d < dimensionality; d++)
            {
                double delta = Math.Abs(item1.Location[d] - item2.Location[d]);
                if (delta >= 0.01)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the two items into different children, picked from the cell's quarter and
        /// three-quarter points, so they end up apart whatever their actual locations.
        /// </summary>
        void InsertCoincident(ForceItem p, TreeNode n)
        {
            ForceItem np = n.value;
            n.value = null;

            int dimension = mForceSimulator.Dimensions;
            double[] a1 = new double[dimension];
            double[] a2 = new double[dimension];
            for (int d = 0; d < dimension; d++)
            {
                a1[d] = 0.75 * n.min[d] + 0.25 * n.max[d];
                a2[d] = 0.25 * n.min[d] + 0.75 * n.max[d];
            }

            double[] min;
            double[] max;
            int i;

            min = (double[])n.min.Clone();
            max = (double[])n.max.Clone();
            i = GetIndex(a1, min, max);
            TreeNode newChildNode = mNodeFactory.GetTreeNode(min, max);
            newChildNode.value = np;
            n.children[i] = newChildNode;
            n.hasChildren = true;

            min = (double[])n.min.Clone();
            max = (double[])n.max.Clone();
            i = GetIndex(a2, min, max);
            newChildNode = mNodeFactory.GetTreeNode(min, max);
            newChildNode.value = p;
            n.children[i] = newChildNode;
            n.hasChildren = true;
        }

        /// <summary>
        /// Center of mass is the mass-weighted mean of the children and the cell's own item. Size
        /// is the count-weighted mean of item sizes.
        /// </summary>
        void CalculateMass(TreeNode node)
        {
            int dimensionality = mForceSimulator.Dimensions;
            // compute mass values via post-order traversal
            node.mass = 0;
            node.count = 0;
            for (int i = 0; i < dimensionality; i++)
            {
                node.com[i] = 0;
                node.size[i] = 0;
            }

            if (node.hasChildren)
            {
                for (int ic = 0; ic < node.children.Length; ic++)
                {
                    if (node.children[ic] != null)
                    {
                        CalculateMass(node.children[ic]);
                        node.mass += node.children[ic].mass;
                        node.count += node.children[ic].count;
                        for (int d = 0; d < dimensionality; d++)
                        {
                            node.com[d] += node.children[ic].mass * node.children[ic].com[d];
                            node.size[d] += node.children[ic].count * node.children[ic].size[d];
                        }
                    }
                }
            }

            if (node.value != null)
            {
                node.mass += node.value.Mass;
                node.count += 1;
                for (int d = 0; d < dimensionality; d++)
                {
                    node.com[d] += node.value.Mass * node.value.Location[d];
                    node.size[d] += node.value.Size[d];
                }
            }

            for (int d = 0; d < dimensionality; d++)
            {
                node.com[d] /= node.mass;
                node.size[d] /= node.count;
            }
        }

        public override void GetForce(ForceItem item)
        {
            try { ForceHelper(item, mRootNode); } catch (StackOverflowException) { }
        }
        /// <summary>
        /// The interaction applies directly when the cell is a leaf holding another item, or when
        /// cell size squared is below distance squared times theta squared. With theta 0.7, a cell
        /// of size 10 at distance 20 qualifies, since 100 is below 400 * 0.49 = 196. An item's own
        /// leaf fails both tests because its distance to itself is zero, so it never acts on
        /// itself. Otherwise the walk descends.
        /// </summary>
        void ForceHelper(ForceItem item, TreeNode node)
        {
            double r = ForceUtilities.VecDistSquared(node.com, item.Location);
            double v = node.CellSize * node.CellSize;

            if (!node.hasChildren && !Object.ReferenceEquals(node.value, item) || v < r * mThetaSquared)
            {
                mCalculateInteraction(item, node);
                return;
            }
            if (node.hasChildren)
            {
                for (int i = 0; i < node.children.Length; i++)
                {
                    if (node.children[i] != null)
                    {
                        ForceHelper(item, node.children[i]);
                    }
                }

                // An item stored on an inner cell is handled on its own after the children.
                if (node.value != null && !Object.ReferenceEquals(node.value, item))
                {
                    mCalculateInteraction(item, node);
                }
            }

        }

        void WalkTree(TreeNode node)
        {
            if (node.hasChildren)
            {
                for (int i = 0; i < node.children.Length; i++)
                {
                    if (node.children[i] != null)
                    {
                        WalkTree(node.children[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Tree cell with one child slot per orthant, 2^m for m dimensions. hasChildren marks that
        /// a slot is in use.
        /// </summary>
        sealed class TreeNode : NBodyForceCell
        {
            public bool hasChildren;
            public TreeNode[] children;

            public TreeNode(int m)
                : base(m)
            {
                children = new TreeNode[(ForceUtilities.Power(2, m))]; //2^m
                Reset();
            }

            /// <summary>
            /// Clears the child slots as well as the base values, so a pooled node comes back as an
            /// empty leaf.
            /// </summary>
            public override void Reset()
            {
                base.Reset();
                hasChildren = false;

                for (int i = 0; i < children.Length; i++)
                {
                    children[i] = null;
                }
            }
        }

        // storage for TreeNode objects to support reuse
        sealed class TreeNodeFactory
        {
            int mDimension;
            /// <summary>
            /// Reclaimed nodes beyond this many are not kept in the pool.
            /// </summary>
            int mMaxNodes;
            List<TreeNode> mNodes;

            public TreeNodeFactory(int m)
            {
                mDimension = m;
                mMaxNodes = 50000;
                mNodes = new List<TreeNode>();
            }

            public TreeNode GetTreeNode(double[] min, double[] max)
            {
                TreeNode node = GetTreeNode();

                for (int d = 0; d < mDimension; d++)
                {
                    node.min[d] = min[d];
                    node.max[d] = max[d];
                }

                return node;
            }

            /// <summary>
            /// Reuses the most recently reclaimed node, or makes a new one when the pool is empty.
            /// Either way it starts reset, with zero bounds.
            /// </summary>
            public TreeNode GetTreeNode()
            {
                TreeNode node = null;

                if (mNodes.Count > 0)
                {
                    int lastIndex = mNodes.Count - 1;
                    node = mNodes[lastIndex];
                    NgList.RemoveAt(mNodes, lastIndex);
                }
                else
                {
                    node = new TreeNode(mDimension);
                }
                return node;
            }

            public void Reclaim(TreeNode node)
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
