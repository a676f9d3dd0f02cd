/*
 * Holds the self-loop and parallel-edge settings that derived factories read when they build
 * graphs, and routes the parameterless CreateGraph to the abstract overload with zero capacities.
 * Both settings stay writable after construction and are read at each CreateGraph call. Changing
 * them therefore affects only graphs built afterwards, since bools are passed to the graph
 * constructors by value.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Factories
{
    /// <summary>
    /// This is an base abstract class for graph factory implementations.
    /// This class defines the basic logic the graph factory pattern and
    /// must be derived in order to satisfy specific needs.
    /// </summary>
    /// <typeparam name="TGraph"></typeparam>
    /// <typeparam name="TVertex"></typeparam>
    /// <typeparam name="TEdge"></typeparam>
    public abstract class GraphFactoryBase<TGraph, TVertex, TEdge> : IGraphFactory<TGraph, TVertex, TEdge>
        where TGraph: IGraph<TVertex, TEdge>
        where TEdge: IEdge<TVertex>
    {
        /// <summary>
        /// Plain fields behind AllowSelfLoops and AllowParallelEdges; they are not readonly because
        /// both properties have setters.
        /// </summary>
        private bool mAllowSelfLoops;
        private bool mAllowParallelEdges;

        #region Constructors

        /// <summary>
        /// Constructs a graph factory with the specified properties.
        /// </summary>
        /// <param name="allowSelfLoops">Flag indicating if the constructed
        /// graphs should allow self loop edges or not.</param>
        /// <param name="allowParallelEdges">Flag indicating if the constructed
        /// graphs should allow parallel edges or not.</param>
        protected GraphFactoryBase(bool allowSelfLoops, bool allowParallelEdges)
        {
            this.mAllowSelfLoops = allowSelfLoops;
            this.mAllowParallelEdges = allowParallelEdges;
        }

        #endregion Constructors

        #region IGraphFactory Members

        /// <summary>
        /// Abstract version of the CreateGraph method.
        /// This method must be overridden in derived classes to enable
        /// creation of the actual graph object. 
        /// </summary>
        /// <returns></returns>
        public abstract TGraph CreateGraph(int initialVertexCapacity, int initialEdgeCapacity);

        /// <summary>
        /// Gets or sets the default self-loops graph property.
        /// </summary>
        public bool AllowSelfLoops
        {
            get
            {
                return this.mAllowSelfLoops;
            }
            set
            {
                this.mAllowSelfLoops = value;
            }
        }

        /// <summary>
        /// Gets or sets the parallel edges graph property.
        /// </summary>
        public bool AllowParallelEdges
        {
            get
            {
                return this.mAllowParallelEdges;
            }
            set
            {
                this.mAllowParallelEdges = value;
            }
        }

        #endregion

        #region Specialized Methgod

        /// <summary>
        /// This method will create a graph with outspecified initial
        /// capacities.
        /// </summary>
        /// <returns></returns>
        public virtual TGraph CreateGraph()
        {
            // Passes zero for both capacities. In DGraphFactory the vertex capacity reaches the
            // graph's vertex dictionary, where zero means it starts small and grows as needed.
            return this.CreateGraph(0, 0);
        }

        #endregion
    }
}
