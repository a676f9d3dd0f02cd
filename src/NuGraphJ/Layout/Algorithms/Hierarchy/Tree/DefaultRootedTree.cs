using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree
{
    /// <summary>A rooted tree built by adding children to nodes already in it, starting from the
    /// root. Each node keeps its children in the order they were added.</summary>
    public class DefaultRootedTree<TNode> : IRootedTree<TNode>
    {
        private TNode mRoot;
        private Dictionary<TNode, TNode> mParents;
        private Dictionary<TNode, List<TNode>> mChildren;

        public DefaultRootedTree(TNode root)
        {
            mRoot = root;
            mParents = new Dictionary<TNode, TNode>();
            mChildren = new Dictionary<TNode, List<TNode>>();
        }

        /// <summary>Adds child as the last child of parent.</summary>
        public void AddChild(TNode parent, TNode child)
        {
            List<TNode> children;
            if (!mChildren.TryGetValue(parent, out children))
            {
                children = new List<TNode>();
                mChildren.Add(parent, children);
            }
            children.Add(child);
            mParents.Add(child, parent);
        }

        #region IRootedTree Members
        public TNode Root { get { return mRoot; } }

        /// <summary>The parent of node, or the default value for the root.</summary>
        public TNode GetParent(TNode node)
        {
            TNode parent;
            mParents.TryGetValue(node, out parent);
            return parent;
        }

        public bool IsLeaf(TNode node)
        {
            return !mChildren.ContainsKey(node);
        }

        public bool IsChildOfParent(TNode node, TNode parentNode)
        {
            TNode parent;
            return mParents.TryGetValue(node, out parent) && EqualityComparer<TNode>.Default.Equals(parent, parentNode);
        }

        public IEnumerable<TNode> GetChildren(TNode parentNode)
        {
            List<TNode> children;
            if (mChildren.TryGetValue(parentNode, out children))
            {
                return children;
            }
            return new TNode[0];
        }

        public IEnumerable<TNode> GetChildrenReverse(TNode parentNode)
        {
            List<TNode> result = new List<TNode>(GetChildren(parentNode));
            result.Reverse();
            return result;
        }

        /// <summary>The first child of parentNode, or the default value for a leaf.</summary>
        public TNode GetFirstChild(TNode parentNode)
        {
            List<TNode> children;
            return (mChildren.TryGetValue(parentNode, out children) ? children[0] : default(TNode));
        }

        /// <summary>The last child of parentNode, or the default value for a leaf.</summary>
        public TNode GetLastChild(TNode parentNode)
        {
            List<TNode> children;
            return (mChildren.TryGetValue(parentNode, out children) ? children[children.Count - 1] : default(TNode));
        }
        #endregion
    }
}
