namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Centrality;

    /// <summary>
    /// Wraps the degree centrality algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator finds the degree centrality of vertices using the
    /// <see cref="DegreeCentralityAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class DegreeCentralityCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Shared with the per-component algorithm, so this one dictionary collects degree scores
        /// for all components.
        /// </summary>
        private Dictionary<TVertex, double>            mDegreeCentrality;
        private CentralityNormalization                mNormalization;

        /// <summary>
        /// Gets the degree centrality index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its degree centrality index.</value>
        public Dictionary<TVertex, double> DegreeCentrality
        {
            get { return mDegreeCentrality; }
        }

        /// <summary>
        /// Gets or sets the normalization type for the degree centrality.
        /// </summary>
        /// <value>The normalization type.</value>
        public CentralityNormalization Normalization
        {
            get { return mNormalization; }
            set { mNormalization = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DegreeCentralityCalculator{TGraph,TComp,TVertex,TEdge}"/> class
        /// with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="degreeCentrality">The component degree centrality scores.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public DegreeCentralityCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> degreeCentrality,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, null, edgeWeight, cancelToken) {
            // No edge length function is passed to the base, because degree uses only edge
            // weights.
            mDegreeCentrality = degreeCentrality;
            mNormalization    = CentralityNormalization.None;
        }

        /// <summary>
        /// Perform the calculations.
        /// </summary>
        protected override void InternalCompute() {
            // Cancellation is checked before the loop and after each component, so a stopped run
            // keeps the scores of components already done.
            ThrowIfCancellationRequested();

            // For each component perform the calculations
            foreach (TComp comp in ComponentList) {
                // Find degree centrality
                ComputeDegreeCentrality(comp);

                ThrowIfCancellationRequested();
            }

            // Normalization comes after all components, because it scales over every vertex of the
            // graph.
            NormalizeDegreeCentrality();
        }

        private void ComputeDegreeCentrality(TComp comp) {
            var degreeCentralityMethod
                = new DegreeCentralityAlgorithm<TComp, TVertex, TEdge>(
                    comp, mDegreeCentrality, EdgeWeight, GetCancellationToken());
            degreeCentralityMethod.Compute();

            ThrowIfCancellationRequested();
        }

        /// <summary>
        /// With None, raw degree scores are left as computed.
        /// </summary>
        private void NormalizeDegreeCentrality() {
            TGraph visitedGraph = VisitedGraph;
            if (Normalization == CentralityNormalization.Sum) {
                SnaUtilities.NormalizeToSum(mDegreeCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Maximum) {
                SnaUtilities.NormalizeToMaximum(mDegreeCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Standard) {
                double maxConnectionWeight = GetMaxConnectionWeight();
                // The Standard divisor is (n - 1) times the largest connection weight. For
                // example, 5 vertices with a largest weight of 3 give 12. Unlike closeness, this
                // value is not inverted and has no zero guard.
                var value    = (visitedGraph.VertexCount - 1) * maxConnectionWeight;                
                SnaUtilities.NormalizeToValue(mDegreeCentrality, visitedGraph.Vertices, value);
            }
        }
    }
}
