/*
 * Holds a graph as a head pointer into a circular ring of nodes, together with the highest node
 * number issued so far, which Dnode.make_node_with_number updates.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    /// <summary>
    /// Provides graph structure.
    /// </summary>
    class Dgraph
    {
        public int max_node_nr;
        public Dnode nodes;
        public Attributes attrs;


        /// <summary>
        /// make graph with the second argument as its Attributes.
        /// </summary>
        public static Dgraph make_graph(Attributes attrs)
        {
            Dgraph g = new Dgraph();
            // Starting at -1 makes the first automatically numbered node 0.
            g.max_node_nr = -1;
            g.nodes = null;
            g.attrs = attrs;
            return g;
        }
    }
}
