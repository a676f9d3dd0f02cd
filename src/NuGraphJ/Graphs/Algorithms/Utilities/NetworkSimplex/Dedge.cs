/*
 * Represents a directed edge that sits in two circular doubly linked rings at once: its source
 * node's out-ring through spre/ssuc and its target node's in-ring through tpre/tsuc. A node keeps
 * only a head pointer into each ring (slist, tlist). make_edge links an edge into both rings. The
 * traversal helpers turn each ring into a null-terminated sequence by stopping when the successor
 * wraps back to the node's head. next_edge chains a node's out-ring into its in-ring, so a single
 * first/next loop visits every incident edge.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    class Dedge
    {
        public Dedge spre; // out-list
        public Dedge ssuc; // out-list
        public Dedge tpre; // in-list
        public Dedge tsuc; // in-list
        public Dnode snode;
        public Dnode tnode;
        public Attributes attrs;


        /// <summary>
	    /// Make a new edge from the second argument to the third argument, with the 
	    /// Attributes in the fourth argument.
	    /// </summary>
        public static Dedge make_edge(Dnode snode, Dnode tnode, Attributes attrs)
        {
            Dedge e = new Dedge();
            e.spre = null;
            e.ssuc = null;
            e.tpre = null;
            e.tsuc = null;
            e.snode = snode;
            e.tnode = tnode;
            e.attrs = attrs;

            // A node with no out-edges takes this edge as its head, as a one-element ring pointing
            // to itself.
            if (snode.slist == null)
            {
                snode.slist = e;
                e.spre = e;
                e.ssuc = e;
            }
            else
            {
                // Otherwise the edge is spliced between the head's predecessor and the head, which
                // appends it at the end of the ring and leaves the head and the existing order
                // unchanged. The in-ring below is linked the same way.
                e.spre = snode.slist.spre;
                e.ssuc = snode.slist;
                e.spre.ssuc = e;
                e.ssuc.spre = e;
            }

            if (tnode.tlist == null)
            {
                tnode.tlist = e;
                e.tpre = e;
                e.tsuc = e;
            }
            else
            {
                e.tpre = tnode.tlist.tpre;
                e.tsuc = tnode.tlist;
                e.tpre.tsuc = e;
                e.tsuc.tpre = e;
            }

            return e;
        }

        /// <summary>
        /// Sets the Attributes of the argument edge to the second argument.
        /// </summary>
        public static void set_edgeattrs(Dedge edge, Attributes attrs)
        {
            edge.attrs = attrs;
        }

        /// <summary>
        /// Returns the node at the other end of the second argument from the firse
        /// argument.
        /// </summary>
        public static Dnode opposite_node(Dedge edge, Dnode node)
        {
            // Returns tnode when node is the source, and snode for any other node.
            return ((edge.snode != node) ? edge.snode : edge.tnode);
        }

        /// <summary>
        /// First out edge of the node.
        /// </summary>
        public static Dedge first_source_edge(Dnode node)
        {
            return node.slist;
        }


        /// <summary>
        /// Next out edge.
        /// </summary>
        public static Dedge next_source_edge(Dedge edge)
        {
            // Returns null once the successor is the node's head again, so a loop started at
            // first_source_edge sees each out-edge once. With a single out-edge it returns null at
            // once.
            return (edge.ssuc != edge.snode.slist ? edge.ssuc : null);
        }


        /// <summary>
        /// First in edge of the node.
        /// </summary>
        public static Dedge first_target_edge(Dnode node)
        {
            return node.tlist;
        }

        /// <summary>
        /// Next in edge.
        /// </summary>
        public static Dedge next_target_edge(Dedge edge)
        {
            return (edge.tsuc != edge.tnode.tlist ? edge.tsuc : null);
        }

        /// <summary>
        /// First edge of node.
        /// </summary>
        public static Dedge first_edge(Dnode node)
        {
            Dedge r = first_source_edge(node);
            return r == null ? first_target_edge(node) : r;
        }


        /// <summary>
        /// Next edge.
        /// </summary>
        public static Dedge next_edge(Dnode node, Dedge edge)
        {
            Dedge r;
            // While the current edge leaves this node, the walk is in the out-ring. When that ring
            // ends, the walk continues from the in-ring head and then follows the in-ring to its
            // end.
            if (edge.snode == node)
            {
                r = next_source_edge(edge);
                return r == null ? first_target_edge(node) : r;
            }
            return next_target_edge(edge);
        }

        /// <summary>
        /// First edge of type EDGETYPE of the node
        /// </summary>
        public static Dedge first_edge_of_type(Dnode node, DedgeType edgeType)
        {
            switch (edgeType)
            {
                case DedgeType.Target_Edges:
                    return first_target_edge(node);
                case DedgeType.Source_Edges:
                    return first_source_edge(node);
                // Any other edge type means all incident edges, out-edges first.
                default:
                    return first_edge(node);
            }
        }

        /// <summary>
        /// Next edge of type EDGETYPE.
        /// </summary>
        public static Dedge next_edge_of_type(Dnode node, Dedge edge, DedgeType edgeType)
        {
            switch (edgeType)
            {
                case DedgeType.Target_Edges:
                    return next_target_edge(edge);
                case DedgeType.Source_Edges:
                    return next_source_edge(edge);
                default:
                    return next_edge(node, edge);
            }
        }
    }
}
