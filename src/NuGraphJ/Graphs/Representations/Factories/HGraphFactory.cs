/*
 * Builds HGraph instances whose directedness comes from a factory setting, whereas the other
 * factories settle it through the graph type they build. IsDirected, like the inherited flags, is
 * writable and is read at each CreateGraph call. The one-argument constructor defaults self loops
 * to true, whereas BGraphFactory and DGraphFactory default them to false.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Factories
{
    public class HGraphFactory<TVertex, TEdge>: GraphFactoryBase<HGraph<TVertex, TEdge>, TVertex, TEdge>
        where TEdge: IEdge<TVertex>
    {
        /// <summary>
        /// Backing field for IsDirected; the constructor sets it, and the property can change it
        /// later.
        /// </summary>
        private bool mIsDirected;

        /// <summary>
        /// Gets or sets the directed graph property.
        /// </summary>
        public bool IsDirected
        {
            get
            {
                return this.mIsDirected;
            }
            set
            {
                this.mIsDirected = value;
            }
        }

        /// <summary>
        /// Constructs the object with default self-loop and parallel
        /// edges properties (true) and a particular directed property.
        /// </summary>
        /// <param name="directed">The directed property.</param>
        public HGraphFactory(bool directed)
            : this(directed, true, true)
        {
        }

        /// <summary>
        /// Constructs the object with a set of user specified
        /// graph properties.
        /// </summary>
        /// <param name="directed">The directed property.</param>
        /// <param name="allowSelfLoops">Flag indicating if self loops are
        /// enabled in the built graphs.</param>
        /// <param name="allowParallelEdges">Flag indicating if parallel edges are
        /// enabled in the built graphs.</param>
        public HGraphFactory(bool directed, bool allowSelfLoops, bool allowParallelEdges)
            : base(allowSelfLoops, allowParallelEdges)
        {
            this.mIsDirected = directed;
        }

        /// <summary>
        /// Create an Hypergraph with a particular set of properties.
        /// </summary>
        /// <returns>An Hypergraph with properties defined by the user.</returns>
        public override HGraph<TVertex, TEdge> CreateGraph(int initialVertexCapacity, int initialEdgeCapacity)
        {
            // HGraph receives the IsDirected, AllowSelfLoops and AllowParallelEdges values as they
            // stand at this call, together with the requested vertex capacity.
            return new HGraph<TVertex, TEdge>(this.IsDirected, this.AllowSelfLoops, this.AllowParallelEdges, initialVertexCapacity);
        }
    }
}
