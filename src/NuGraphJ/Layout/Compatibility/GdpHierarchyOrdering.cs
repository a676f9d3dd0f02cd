using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    /// <summary>Assigns an initial order to the nodes of every layer of a hierarchy by a graph traversal.</summary>
    public class GdpHierarchyOrdering
    {
        #region Instance Variables

        /// <summary>The hierarchy which is being ordered.</summary>
        private GdpHierarchy mobjHierarchy;

        /// <summary>Whether the ordering should be a depth-first or breadth-first search.</summary>
        private bool mblnDfsOrder;

        /// <summary>Whether the traversal starts at the sources (true) or at the sinks (false).</summary>
        private bool mblnTopDown;

        #endregion

        #region Public Members
        /// <summary>Required constructor.</summary>
        public GdpHierarchyOrdering(GdpHierarchy Hierarchy)
        {
            mobjHierarchy = Hierarchy;
            mblnDfsOrder = true;
            mblnTopDown = true;
        }

        /// <summary>Access to Hierarchy property.</summary>
        public GdpHierarchy Hierarchy
        {
            get { return mobjHierarchy; }
        }

        /// <summary>Access to DfsOrder property.</summary>
        public bool DfsOrder
        {
            get { return mblnDfsOrder; }
            set { mblnDfsOrder = value; }
        }

        /// <summary>Access to TopDown property.</summary>
        public bool TopDown
        {
            get { return mblnTopDown; }
            set { mblnTopDown = value; }
        }

        /// <summary>Assigns the first order instead of a random order of sequence to each node.</summary>
        public void DoOrderAssignment()
        {
            GmpGraph g = mobjHierarchy.GraphCopy.CopyGraph;
            GmpNodeMap<int> OldPos = new GmpNodeMap<int>();
            // Each rank keeps its own counter, so positions are 1-based and gapless within each
            // layer, in the order nodes are first popped.
            int[] currentPos = new int[mobjHierarchy.MaxRank + 1];

            for (int r = 1; r <= mobjHierarchy.MaxRank; r++)
            {
                currentPos[r] = 0;
            }

            NgStack<GmpNode> stack = new NgStack<GmpNode>();
            System.Collections.Generic.Queue<GmpNode> queue = new System.Collections.Generic.Queue<GmpNode>();
            foreach (GmpNode v in g.AllNodes)
            {
                // The value -1 marks a node as not yet placed. Every node of the copy is seeded
                // with it before the traversal starts.
                OldPos[v] = -1;

                if (mblnTopDown)
                {
                    if (v.InEdges.Count == 0)
                    {
                        PushNode(stack, queue, v);
                    }
                }
                else if (v.OutEdges.Count == 0)
                {
                    PushNode(stack, queue, v);
                }
            }

            while (stack.Count > 0 || queue.Count > 0)
            {
                // A node can be pushed more than once before it is popped. The check below places
                // it only on its first pop, so later pops are ignored.
                GmpNode v = mblnDfsOrder ? stack.Pop() : queue.Dequeue();

                if (OldPos[v] == -1)
                {
                    int r = mobjHierarchy.NodeRank(v);
                    currentPos[r]++;
                    OldPos[v] = currentPos[r];

                    if (mblnTopDown)
                    {

                        foreach (GmpEdge e in v.OutEdges)
                        {
                            GmpNode target = e.Target;

                            if (OldPos[target] == -1)
                            {
                                PushNode(stack, queue, target);
                            }
                        }
                    }
                    else
                    {
                        foreach (GmpEdge e in v.InEdges)
                        {
                            GmpNode source = e.Source;

                            if (OldPos[source] == -1)
                            {
                                PushNode(stack, queue, source);
                            }
                        }
                    }
                }
            }

            // This is a full reorder, so every node in every layer must have been reached. A node
            // not reachable from any start node keeps -1, which RestoreNodePos would write as its
            // position.
            mobjHierarchy.RestoreNodePos(OldPos);

            // unlock all nodes of the graph copies
            foreach (GmpNode v in g.AllNodes)
            {
                mobjHierarchy.SetNodeLock(v, false);
            }
        }
        #endregion

        /// <summary>Adds a node to the stack (depth-first) or the queue (breadth-first).</summary>
        private void PushNode(NgStack<GmpNode> stack, System.Collections.Generic.Queue<GmpNode> queue, GmpNode v)
        {
            if (mblnDfsOrder)
            {
                stack.Push(v);
            }
            else
            {
                queue.Enqueue(v);
            }
        }
    }
}
