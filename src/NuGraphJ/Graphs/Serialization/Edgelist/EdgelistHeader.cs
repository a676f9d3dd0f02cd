/*
 * Holds summary facts about an edge list file: its direction, its vertex and edge counts, and
 * whether edges carry weights. The constructor starts from a directed, empty, unweighted graph.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Edgelist
{
    public class EdgelistHeader 
    {
        public static EdgelistHeader GetHeader(string edgelistFilePath)
        {
            EdgelistHeader header = null;

            return header;
        }
        
        
        public EdgelistHeader()
        {
            this.IsDirected = true;
            this.VertexCount = 0;
            this.EdgeCount = 0;
            this.WeightedEdges = false;
        }

        public bool IsDirected { get; private set; }
        public int VertexCount { get; private set; }
        public int EdgeCount { get; private set; }
        public bool WeightedEdges { get; private set; }
    }
}
