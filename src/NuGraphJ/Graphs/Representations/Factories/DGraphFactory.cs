/*
 * Builds DGraph instances by passing the factory's current flags and the requested vertex capacity
 * to DGraph's three-argument constructor. The parameterless factory turns self loops off, whereas
 * new DGraph() allows them. A graph from new DGraphFactory().CreateGraph() therefore throws
 * SelfLoopsNotAllowedException on an edge (a, a), while a DGraph built directly accepts it.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Factories
{
    /// <summary>
    /// A Dgraph factory class.
    /// </summary>
    public class DGraphFactory<TVertex, TEdge>: GraphFactoryBase<DGraph<TVertex, TEdge>, TVertex, TEdge>
        where TEdge: IEdge<TVertex>
    {
        /// <summary>
        /// Constructs the object with default property values
        /// (AllowSelfLoops==false, AllowParallelEdges==true).
        /// </summary>
        public DGraphFactory()
            : this(false, true)
        {
        }

        /// <summary>
        /// Constructs the object with default property values
        /// (AllowSelfLoops=false) and user supplied AllowParallelEdges value.
        /// </summary>
        /// <param name="allowParallelEdges">Flag indicating
        /// if built graphs will have enabled parallel edges.</param>
        public DGraphFactory(bool allowParallelEdges)
            : this(false, allowParallelEdges)
        {
        }

        /// <summary>
        /// Constructs the object with user supplied property values.
        /// </summary>
        /// <param name="allowSelfLoops">Flag indicating
        /// if built graphs will have enabled self loops.</param>
        /// <param name="allowParallelEdges">Flag indicating
        /// if built graphs will have enabled parallel edges.</param>
        public DGraphFactory(bool allowSelfLoops, bool allowParallelEdges)
            : base(allowSelfLoops, allowParallelEdges)
        {
        }

        /// <summary>
        /// initialVertexCapacity becomes the starting capacity of the graph's vertex dictionary,
        /// and the two flags are copied into the graph's readonly fields, so later factory changes
        /// do not reach this graph.
        /// </summary>
        public override DGraph<TVertex, TEdge> CreateGraph(int initialVertexCapacity, int initialEdgeCapacity)
        {
            return new DGraph<TVertex,TEdge>(this.AllowSelfLoops,
                this.AllowParallelEdges, initialVertexCapacity);
        }
    }
}
