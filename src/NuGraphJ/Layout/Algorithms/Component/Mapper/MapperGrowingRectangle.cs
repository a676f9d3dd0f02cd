/*
 * Places components by binary-tree rectangle packing. The root starts at the first component's
 * size, and each component takes the first free node large enough for it, searching Right subtrees
 * before Down subtrees. When no node fits, the root is replaced by a larger one that grows right
 * or down, choosing the direction that keeps width near DesiredAspectRatio times height. mRoot is
 * shared state rebuilt at the start of every Mapping call, so concurrent calls on one instance
 * would share it. Positions are top-left corners measured from the tree's origin at (0, 0).
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    public class MapperGrowingRectangle<TMapping> : IComponentMapper<TMapping>
        where TMapping : class,IComponentMapping
    {

        #region Constructors and Destructors


        private Node mRoot;
        private double mDesiredAspectRatio;
        private IComponentMappingFactory<TMapping> mMappingFactory;

        /// <summary>
        /// The data structure uses a Binary Tree to map out incoming components
        /// </summary>
        /// <param name="desiredAspectRatio">aspect ratio that rectangle must obey</param>
        /// <param name="mappingFactory"></param>
        public MapperGrowingRectangle(double desiredAspectRatio, IComponentMappingFactory<TMapping> mappingFactory)
        {
            mDesiredAspectRatio = desiredAspectRatio;
            mMappingFactory = mappingFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// compInfos is enumerated twice: once to seed the root and again to place every component,
        /// including the first, so the sequence must yield the same items both times.
        /// </summary>
        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            mRoot = null;
            foreach (IComponentInfo compInfo in compInfos)
            {
                mRoot = new Node(compInfo.Width, compInfo.Height);
                break;
            }

            // Empty input returns null rather than an empty mapping.
            if (mRoot == null)
                return null;

                TMapping mapping = mMappingFactory.CreateMapping();
                foreach (IComponentInfo compInfo in compInfos)
                {
                    Node part;
                    // The first component fits the untouched root exactly, so splitting it leaves
                    // a Down node of zero height and a Right node of zero width.
                    part = FindNode(mRoot, compInfo.Width, compInfo.Height);
                    if (part != null)
                        part = SplitNode(part, compInfo.Width, compInfo.Height);
                    else
                        part = GrowNode(compInfo.Width, compInfo.Height);

                    MappedComponentInfo mci = new MappedComponentInfo(part.X, part.Y, compInfo);
                    mapping.AddMappedComponent(mci);
                }
                return mapping;

        }

        /// <summary>
        /// A used node only holds a placed component, so the search goes on into Right, then Down.
        /// An unused node is a free rectangle, accepted when the component fits both its
        /// dimensions. Null means nothing fits.
        /// </summary>
        private Node FindNode(Node root, double w, double h)
        {
            if (root.Used)
            {
                Node node = FindNode(root.Right, w, h);
                if (node == null)
                    node = FindNode(root.Down, w, h);
                return node;
            }
            else if (w <= root.W && h <= root.H)
                return root;
            else
                return null;
        }

        /// <summary>
        /// The component occupies the node's top-left w by h. Down takes the full-width strip below
        /// it, and Right takes the strip beside it, only h tall, so the two free areas never
        /// overlap. For example, a 10 by 8 node at (0,0) given a 4 by 3 component yields Down at
        /// (0,3), 10 by 5, and Right at (4,0), 6 by 3.
        /// </summary>
        private Node SplitNode(Node node, double w, double h)
        {
            node.Used = true;
            node.Down = new Node(node.X, node.Y + h, node.W, node.H - h);
            node.Right = new Node(node.X + w, node.Y, node.W - w, h);
            return node;
        }

        /// <summary>
        /// Grows the rectangle as the compontents come in
        /// </summary>
        private Node GrowNode(double w, double h)
        {
            //check which ways it is safe to grow
            bool canGoDown = (w <= mRoot.W); //the new area will be wider than the root
            // Growing right adds a column as tall as the root, so it needs a component no taller
            // than the root. Growing down likewise needs one no wider.
            bool canGoRight = (h <= mRoot.H); //the new area will be higher than the root

            //decide whether to re-root to the down or right
            bool shouldGoRight = canGoRight && (DesiredAspectRatio * mRoot.H >= mRoot.W + w);
            // With DesiredAspectRatio 2, a 10 by 10 root and a 5 by 5 component, 2*10 = 20 >= 15,
            // so growth goes right and the root becomes 15 by 10. When neither preferred test
            // passes, whichever direction is possible is used.
            bool shouldGoDown = canGoDown && (mRoot.W >= DesiredAspectRatio * (mRoot.H + h));

            //go right
            Node node = null;
            if (shouldGoRight)
                node = GrowRight(w, h);
            //go down
            else if (shouldGoDown)
                node = GrowDown(w, h);
            else if (canGoRight)
                node = GrowRight(w, h);
            else if (canGoDown)
                node = GrowDown(w, h);
            else
            {
                // make the root as tall as the component, then grow it to the right
                mRoot = new Node(true, 0, 0, mRoot.W, h, new Node(0, mRoot.H, mRoot.W, h - mRoot.H), mRoot);
                // This branch is reached when the component is both wider and taller than the
                // root. The new root is h tall, with a free strip below the old root, and
                // GrowRight then adds a column h tall that holds the component.
                node = GrowRight(w, h);
            }

            return node;
        }

        private Node GrowRight(double w, double h)
        {
            Node tempRight = new Node(mRoot.W, 0, w, mRoot.H);
            // The new root is marked used so FindNode descends into it, trying the new right-hand
            // column first. The old tree sits under Down.
            mRoot = new Node(true, 0, 0, mRoot.W + w, mRoot.H, mRoot, tempRight);
            Node node = FindNode(mRoot, w, h);
            if (node != null)
                return SplitNode(node, w, h);
            else
                return null;
        }

        private Node GrowDown(double w, double h)
        {
            Node tempDown = new Node(0, mRoot.H, mRoot.W, h);
            // Here the old tree is under Right, so it is searched before the new bottom strip.
            mRoot = new Node(true, 0, 0, mRoot.W, mRoot.H + h, tempDown, mRoot);
            Node node = FindNode(mRoot, w, h);
            if (node != null)
                return SplitNode(node, w, h);
            else
                return null;
        }

        #endregion

        /// <summary>
        /// A rectangle with absolute top-left X, Y and size W, H. A used node carries a placed
        /// component at its corner, and its Right and Down children cover the remaining space.
        /// </summary>
        class Node
        {
            public bool Used;
            public double W;
            public double H;
            public double X;
            public double Y;
            public Node Right;
            public Node Down;

            public Node()
                : this(false, 0, 0, 0, 0, null, null)
            {
            }

            public Node(double w, double h)
                : this(false, 0, 0, w, h, null, null)
            {
            }
            public Node(double x, double y, double w, double h)
                : this(false, x, y, w, h, null, null)
            {
            }


            /// <summary>
            /// Children are passed down first, then right.
            /// </summary>
            public Node(bool used, double x, double y, double w, double h, Node down, Node right)
            {
                Used = used;
                X = x;
                Y = y;
                W = w;
                H = h;
                Down = down;
                Right = right;
            }
        }

        public double DesiredAspectRatio { get { return mDesiredAspectRatio; } }
    }
}
