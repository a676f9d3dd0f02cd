/*
 * Represents a node linked into its graph's circular node ring through pre/suc, with head pointers
 * to its out-edge and in-edge rings, which Dedge.make_edge fills. make_node_with_number either
 * returns the existing node with the requested number or appends a new node and keeps
 * graph.max_node_nr current.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    /// <summary>
    /// Provides structure of nodes.
    /// </summary>
    class Dnode
    {
        public Dnode pre;
        public Dnode suc;
        public Dedge slist;
        public Dedge tlist;
        public Dgraph graph;
        public int nr; //* Unique number for the node. */
        public Attributes attrs;

        /// <summary>
        /// Make a node in graph argument one with Attributes the second argument.
        /// </summary>
        public static Dnode make_node(Dgraph graph, Attributes attrs)
        {
            return make_node_with_number(graph, attrs, -1);
        }

        public static Dnode make_node_with_number(Dgraph graph, Attributes attrs, int nr)
        {
            Dnode n;

            // A non-negative nr is searched for first. If a node with that number exists, it is
            // returned unchanged and attrs is ignored.
            if (nr >= 0)
            { /* return the node with number nr, if it exists.*/
                if ((n = graph.nodes) != null)
                    do
                    {
                        if (n.nr == nr)
                        {
                            return n;
                        }
                    } while ((n = n.suc) != graph.nodes);
            }
            // New nodes are spliced in before the head, which places them at the end of the ring.
            Dnode node = new Dnode();
            if (graph.nodes == null)
            {
                graph.nodes = node;
                node.suc = node;
                node.pre = node;
            }
            else
            {
                node.pre = graph.nodes.pre;
                node.suc = graph.nodes;
                node.pre.suc = node;
                node.suc.pre = node;
            }
            node.slist = null;
            node.tlist = null;
            node.graph = graph;
            // A negative nr means automatic numbering: with max_node_nr at 4 the node gets 5. An
            // explicit 9 raises the max to 9, so the next automatic number is 10, while an
            // explicit number below the max leaves the max unchanged.
            node.nr = nr >= 0 ? nr : ++(graph.max_node_nr);
            if (nr > graph.max_node_nr)
                graph.max_node_nr = nr;
            node.attrs = attrs;
            return node;
        }
    }
}
