using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree
{
    /// <summary>Tidy tree layout: Walker's algorithm with Buchheim's linear-time improvement.
    /// Each node is given the level of its depth below the root. Levels follow one another away
    /// from the root location, each as deep as its deepest node plus the configured level gap;
    /// within a level the nodes are aligned as configured. Along a level, neighbours are kept at
    /// least the configured node gap apart, subtrees do not overlap, and each parent is centred
    /// over its first and last child. Node sizes and origins come from the nodes themselves.</summary>
    public class TreeLayoutAlgorithm<TNode> where TNode : INodeExtent<TNode>
    {
        private IRootedTree<TNode> mTree;
        private TNode mRoot;
        private IConfiguration<TNode> mConfig;

        private Dictionary<TNode, NgPoint> mNodePositions;
        private List<double> mLevelStarts;

        public TreeLayoutAlgorithm(IRootedTree<TNode> tree, TNode root, IConfiguration<TNode> config)
        {
            mTree = tree;
            mRoot = root;
            mConfig = config;
            mNodePositions = new Dictionary<TNode, NgPoint>();
            mLevelStarts = new List<double>();
        }

        /// <summary>The centre of every node of the tree, after Compute.</summary>
        public IDictionary<TNode, NgPoint> NodePositions
        {
            get { return mNodePositions; }
        }

        /// <summary>True when the levels follow one another along the Y axis, that is when the root
        /// is at the top or the bottom.</summary>
        public bool LevelChangeInYAxis
        {
            get { return (mConfig.RootLocation == RootLocationEnum.Top || mConfig.RootLocation == RootLocationEnum.Bottom); }
        }

        /// <summary>+1 when the coordinate on the level axis grows away from the root (root at the
        /// top or left), -1 when it shrinks (root at the bottom or right).</summary>
        public int LevelChangeSign
        {
            get { return (mConfig.RootLocation == RootLocationEnum.Top || mConfig.RootLocation == RootLocationEnum.Left ? 1 : -1); }
        }

        /// <summary>The coordinate on the level axis of the side of the level facing the root;
        /// level 0 holds the root.</summary>
        public double GetStartOfLevel(int level)
        {
            return mLevelStarts[level];
        }

        public void Compute()
        {
            mNodePositions.Clear();
            mLevelStarts.Clear();

            List<NodeData> preorder = BuildNodeData();
            NodeData root = preorder[0];

            // first walk: children before their parent
            for (int i = preorder.Count - 1; i >= 0; i--)
            {
                FirstWalk(preorder[i]);
            }
            root.Prelim = root.Midpoint;

            // second walk: the sum of the ancestors' modifiers moves each subtree; the root is at 0
            root.ModSum = -root.Prelim;
            foreach (NodeData v in preorder)
            {
                v.Breadth = v.Prelim + v.ModSum;
                foreach (NodeData w in v.Children)
                {
                    w.ModSum = v.ModSum + v.Mod;
                }
            }

            AssignLevels(preorder);
        }

        #region Private methods
        private List<NodeData> BuildNodeData()
        {
            bool levelInY = LevelChangeInYAxis;
            var preorder = new List<NodeData>();
            var stack = new Stack<NodeData>();
            stack.Push(new NodeData(mRoot, null, 0, 0, levelInY));
            while (stack.Count > 0)
            {
                NodeData v = stack.Pop();
                preorder.Add(v);
                foreach (TNode child in mTree.GetChildren(v.Node))
                {
                    v.Children.Add(new NodeData(child, v, v.Children.Count, v.Level + 1, levelInY));
                }
                for (int i = v.Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(v.Children[i]);
                }
            }
            return preorder;
        }

        /// <summary>Places the children of v next to each other, left to right, pushing each
        /// subtree clear of those to its left, then centres v over its first and last child.</summary>
        private void FirstWalk(NodeData v)
        {
            if (v.Children.Count == 0)
            {
                return;
            }
            NodeData defaultAncestor = v.Children[0];
            foreach (NodeData w in v.Children)
            {
                if (w.Number > 0)
                {
                    NodeData left = v.Children[w.Number - 1];
                    w.Prelim = left.Prelim + Distance(left, w);
                    if (w.Children.Count > 0)
                    {
                        w.Mod = w.Prelim - w.Midpoint;
                    }
                }
                else
                {
                    w.Prelim = w.Midpoint;
                }
                defaultAncestor = Apportion(w, defaultAncestor);
            }
            ExecuteShifts(v);
            v.Midpoint = 0.5 * (v.Children[0].Prelim + v.Children[v.Children.Count - 1].Prelim);
        }

        /// <summary>Walks down the right contour of the subtrees left of v and the left contour of
        /// v's subtree, shifting v's subtree right wherever the two come closer than the node gap.</summary>
        private NodeData Apportion(NodeData v, NodeData defaultAncestor)
        {
            if (v.Number == 0)
            {
                return defaultAncestor;
            }
            NodeData vip = v;
            NodeData vop = v;
            NodeData vim = v.Parent.Children[v.Number - 1];
            NodeData vom = v.Parent.Children[0];
            double sip = vip.Mod;
            double sop = vop.Mod;
            double sim = vim.Mod;
            double som = vom.Mod;
            NodeData nextRight = NextRight(vim);
            NodeData nextLeft = NextLeft(vip);
            while (nextRight != null && nextLeft != null)
            {
                vim = nextRight;
                vip = nextLeft;
                vom = NextLeft(vom);
                vop = NextRight(vop);
                vop.Ancestor = v;
                double shift = (vim.Prelim + sim) - (vip.Prelim + sip) + Distance(vim, vip);
                if (shift > 0)
                {
                    NodeData ancestor = (vim.Ancestor.Parent == v.Parent ? vim.Ancestor : defaultAncestor);
                    MoveSubtree(ancestor, v, shift);
                    sip += shift;
                    sop += shift;
                }
                sim += vim.Mod;
                sip += vip.Mod;
                som += vom.Mod;
                sop += vop.Mod;
                nextRight = NextRight(vim);
                nextLeft = NextLeft(vip);
            }
            if (nextRight != null && NextRight(vop) == null)
            {
                vop.Thread = nextRight;
                vop.Mod += sim - sop;
            }
            if (nextLeft != null && NextLeft(vom) == null)
            {
                vom.Thread = nextLeft;
                vom.Mod += sip - som;
                defaultAncestor = v;
            }
            return defaultAncestor;
        }

        /// <summary>Shifts the subtree of wp right and spreads the shift over the subtrees between
        /// wm and wp, which ExecuteShifts applies later.</summary>
        private static void MoveSubtree(NodeData wm, NodeData wp, double shift)
        {
            double subtrees = wp.Number - wm.Number;
            wp.Change -= shift / subtrees;
            wp.Shift += shift;
            wm.Change += shift / subtrees;
            wp.Prelim += shift;
            wp.Mod += shift;
        }

        private static void ExecuteShifts(NodeData v)
        {
            double shift = 0;
            double change = 0;
            for (int i = v.Children.Count - 1; i >= 0; i--)
            {
                NodeData w = v.Children[i];
                w.Prelim += shift;
                w.Mod += shift;
                change += w.Change;
                shift += w.Shift + change;
            }
        }

        private static NodeData NextLeft(NodeData v)
        {
            return (v.Children.Count > 0 ? v.Children[0] : v.Thread);
        }

        private static NodeData NextRight(NodeData v)
        {
            return (v.Children.Count > 0 ? v.Children[v.Children.Count - 1] : v.Thread);
        }

        /// <summary>The distance between the centres of two neighbours on a level, left then right.</summary>
        private double Distance(NodeData left, NodeData right)
        {
            return left.HalfBreadth + mConfig.NodeSeparation(left.Node, right.Node) + right.HalfBreadth;
        }

        /// <summary>Lays the levels one after another away from the root and places each node in
        /// its level as the alignment says, then records the node centres.</summary>
        private void AssignLevels(List<NodeData> nodes)
        {
            int sign = LevelChangeSign;
            var before = new List<double>();
            var after = new List<double>();
            foreach (NodeData v in nodes)
            {
                // the distances, away from the root, from the near side of the node to its
                // aligned point and from that point to the far side
                switch (mConfig.AlignmentInLevel)
                {
                    case AlignmentInLevelEnum.Origin:
                        v.Before = 0.5 * v.Depth + sign * v.OriginOffset;
                        break;
                    case AlignmentInLevelEnum.Center:
                        v.Before = 0.5 * v.Depth;
                        break;
                    case AlignmentInLevelEnum.TowardsRoot:
                        v.Before = 0.0;
                        break;
                    case AlignmentInLevelEnum.AwayFromRoot:
                        v.Before = v.Depth;
                        break;
                }
                while (before.Count <= v.Level)
                {
                    before.Add(double.MinValue);
                    after.Add(double.MinValue);
                }
                before[v.Level] = Math.Max(before[v.Level], v.Before);
                after[v.Level] = Math.Max(after[v.Level], v.Depth - v.Before);
            }

            // level starts measured away from the root
            var starts = new List<double>();
            double start = 0.0;
            for (int level = 0; level < before.Count; level++)
            {
                if (level > 0)
                {
                    start += before[level - 1] + after[level - 1] + mConfig.LevelSeparation(level);
                }
                starts.Add(start);
            }

            bool levelInY = LevelChangeInYAxis;
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            foreach (NodeData v in nodes)
            {
                double centre = sign * (starts[v.Level] + before[v.Level] - v.Before + 0.5 * v.Depth);
                NgPoint p = (levelInY ? new NgPoint(v.Breadth, centre) : new NgPoint(centre, v.Breadth));
                mNodePositions[v.Node] = p;
                NgSize size = v.Node.GetSize(v.Node);
                minX = Math.Min(minX, p.X - 0.5 * size.Width);
                minY = Math.Min(minY, p.Y - 0.5 * size.Height);
            }

            // a normalised layout has its bounding box at (0, 0)
            double dx = 0.0;
            double dy = 0.0;
            if (mConfig.NormaliseLayout)
            {
                dx = -minX;
                dy = -minY;
                foreach (NodeData v in nodes)
                {
                    NgPoint p = mNodePositions[v.Node];
                    mNodePositions[v.Node] = new NgPoint(p.X + dx, p.Y + dy);
                }
            }
            foreach (double s in starts)
            {
                mLevelStarts.Add(sign * s + (levelInY ? dy : dx));
            }
        }
        #endregion

        #region NodeData
        /// <summary>The working values of one node. Breadth is along the levels, depth across them.</summary>
        private class NodeData
        {
            public TNode Node;
            public NodeData Parent;
            public List<NodeData> Children = new List<NodeData>();
            /// <summary>Index among its siblings.</summary>
            public int Number;
            public int Level;
            public double HalfBreadth;
            public double Depth;
            /// <summary>Offset of the origin from the centre along the level axis.</summary>
            public double OriginOffset;

            public double Prelim;
            public double Mod;
            public double Shift;
            public double Change;
            public double Midpoint;
            public NodeData Thread;
            public NodeData Ancestor;
            public double ModSum;
            public double Breadth;
            public double Before;

            public NodeData(TNode node, NodeData parent, int number, int level, bool levelInY)
            {
                Node = node;
                Parent = parent;
                Number = number;
                Level = level;
                Ancestor = this;
                NgSize size = node.GetSize(node);
                NgVector origin = node.GetOrigin(node);
                HalfBreadth = 0.5 * (levelInY ? size.Width : size.Height);
                Depth = (levelInY ? size.Height : size.Width);
                OriginOffset = (levelInY ? origin.Y : origin.X);
            }
        }
        #endregion
    }
}
