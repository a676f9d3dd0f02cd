namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Cores;

    /// <summary>
    /// Wraps the undirected k-cores algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator finds the coreness of vertices using the
    /// <see cref="UndirectedKCoresAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class UndirectedKCoresCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Shared with the per-component core algorithm; holds coreness for all components.
        /// </summary>
        private Dictionary<TVertex, double>            mVertexCoreness;

        /// <summary>
        /// Gets the coreness index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its coreness index.</value>
        public Dictionary<TVertex, double> VertexCoreness
        {
            get { return mVertexCoreness; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndirectedKCoresCalculator{TGraph,TComp,TVertex,TEdge}"/> class
        /// with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="vertexCoreness">The component coreness indices.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public UndirectedKCoresCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> vertexCoreness,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, null, edgeWeight, cancelToken) {
            // No edge length is passed to the base, because only edge weights are used.
            mVertexCoreness = vertexCoreness;
        }

        /// <summary>
        /// Perform the calculations.
        /// </summary>
        protected override void InternalCompute() {
            // Cancellation is checked before the loop and after each component; coreness already
            // written stays.
            ThrowIfCancellationRequested();

            // For each component perform the calculations
            foreach (TComp comp in ComponentList) {
                // Find coreness
                ComputeVertexCoreness(comp);

                ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Coreness is found within one component and written into the shared map.
        /// </summary>
        private void ComputeVertexCoreness(TComp comp) {
            var coreMethod
                = new UndirectedKCoresAlgorithm<TComp, TVertex, TEdge>(
                    comp, EdgeWeight, mVertexCoreness,
                    GetCancellationToken());
            coreMethod.Compute();

            ThrowIfCancellationRequested();
        }
    }
}
