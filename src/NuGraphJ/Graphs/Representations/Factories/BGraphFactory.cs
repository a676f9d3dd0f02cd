/*
 * Builds BGraph instances from the factory's current AllowSelfLoops and AllowParallelEdges values
 * and the requested vertex capacity. All constructors chain down to the two-flag one, which stores
 * both flags in GraphFactoryBase.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Factories
{
    public class BGraphFactory<TVertex, TEdge>: GraphFactoryBase<BGraph<TVertex, TEdge>, TVertex, TEdge>
        where TEdge: IEdge<TVertex>
    {
        /// <summary>
        /// Constructs the object with default property values
        /// (AllowSelfLoops==false, AllowParallelEdges==true).
        /// </summary>
        public BGraphFactory()
            : this(false, true)
        {
        }

        /// <summary>
        /// Constructs the object with default property values
        /// (AllowSelfLoops=false) and user supplied AllowParallelEdges value.
        /// </summary>
        /// <param name="allowParallelEdges">Flag indicating
        /// if built graphs will have enabled parallel edges.</param>
        public BGraphFactory(bool allowParallelEdges)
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
        public BGraphFactory(bool allowSelfLoops, bool allowParallelEdges)
            : base(allowSelfLoops, allowParallelEdges)
        {
        }

        /// <summary>
        /// The flags are read at this call, so setting AllowParallelEdges on the factory between
        /// two calls yields two graphs with different settings.
        /// </summary>
        public override BGraph<TVertex, TEdge> CreateGraph(int initialVertexCapacity, int initialEdgeCapacity)
        {
            return new BGraph<TVertex, TEdge>(this.AllowSelfLoops,
                this.AllowParallelEdges, initialVertexCapacity);
        }
    }
}
