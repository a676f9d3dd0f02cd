namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Centrality;

    /// <summary>
    /// Wraps the closeness centrality algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator finds the closeness centrality of vertices using the
    /// <see cref="ClosenessCentralityAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class ClosenessCentralityCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The map is supplied by the caller and shared with every per-component algorithm, so one
        /// dictionary ends up holding scores for all vertices of the graph.
        /// </summary>
        private Dictionary<TVertex, double>            mClosenessCentrality;
        private CentralityNormalization                mNormalization;
        private ClosenessUnreachability                mClosenessUnreachability;

        /// <summary>
        /// Gets the closeness centrality index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its closeness centrality index.</value>
        public Dictionary<TVertex, double> ClosenessCentrality
        {
            get { return mClosenessCentrality; }
        }

        /// <summary>
        /// Gets or sets the normalization type for the closeness centrality.
        /// </summary>
        /// <value>The normalization type.</value>
        public CentralityNormalization Normalization
        {
            get { return mNormalization; }
            set { mNormalization = value; }
        }

        /// <summary>
        /// Gets or sets the way unreachable vertices are treated.
        /// </summary>
        /// <value>The unreachability value.</value>
        public ClosenessUnreachability ClosenessUnreachability
        {
            get { return mClosenessUnreachability; }
            set { mClosenessUnreachability = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClosenessCentralityCalculator{TGraph,TComp,TVertex,TEdge}"/> class
        /// with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="closenessCentrality">The component closeness centrality scores.</param>
        /// <param name="edgeLength">The edge length function.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public ClosenessCentralityCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> closenessCentrality,
            Func<TEdge, double> edgeLength, Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, edgeLength, edgeWeight, cancelToken) {
            // The caller's dictionary is kept as is, so results are written straight into the
            // caller's map.
            mClosenessCentrality = closenessCentrality;
            mNormalization       = CentralityNormalization.None;
            mClosenessUnreachability
                                 = ClosenessUnreachability.Standard;
        }

        /// <summary>
        /// Perform the calculations.
        /// </summary>
        protected override void InternalCompute() {
            // Cancellation is checked before any work, after each component and once more inside
            // each component step, so a cancelled run stops with only finished components written.
            ThrowIfCancellationRequested();

            // For each component perform the calculations
            foreach (TComp comp in ComponentList) {
                // Find closeness centrality
                ComputeClosenessCentrality(comp);

                ThrowIfCancellationRequested();
            }

            // Normalization runs once after every component is scored, because the scaling uses
            // values over the whole graph, not per component.
            NormalizeClosenessCentrality();
        }

        /// <summary>
        /// Scores one component, writing into the shared closeness map.
        /// </summary>
        private void ComputeClosenessCentrality(TComp comp) {
            var closenessCentralityMethod
                = new ClosenessCentralityAlgorithm<TComp, TVertex, TEdge>(
                    comp, mClosenessCentrality, EdgeLength, GetCancellationToken());
            closenessCentralityMethod.Unreachability
                = mClosenessUnreachability;
            // The algorithm is told the whole graph's vertex count and longest edge length, so
            // that scores for unreachable vertices can be set against the full graph rather than
            // only this component.
            closenessCentralityMethod.SetGlobalGraph(GlobalVertexCount, GlobalMaxEdgeLength);
            closenessCentralityMethod.Compute();

            ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Scales scores across every vertex of the graph; with None, raw values are left
        /// unchanged.
        /// </summary>
        private void NormalizeClosenessCentrality() {
            TGraph visitedGraph = VisitedGraph;
            if (Normalization == CentralityNormalization.Sum) {
                SnaUtilities.NormalizeToSum(ClosenessCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Maximum) {
                SnaUtilities.NormalizeToMaximum(ClosenessCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Standard) {
                // The Standard scale is one over (n - 1) times the shortest edge length. For
                // example, 5 vertices with a shortest edge of 2 give 1 / (4 * 2) = 0.125.
                double minEdgeLength = GetMinEdgeLength();
                var value = (visitedGraph.VertexCount - 1) * minEdgeLength;
                // With one vertex or a zero shortest edge the product is zero; the reciprocal is
                // skipped then, which avoids dividing by zero, and the zero is passed on
                // unchanged.
                if (value > 0) {
                    value = 1.0 / value;
                }
                SnaUtilities.NormalizeToValue(ClosenessCentrality, visitedGraph.Vertices, value);
            }
        }
    }
}
