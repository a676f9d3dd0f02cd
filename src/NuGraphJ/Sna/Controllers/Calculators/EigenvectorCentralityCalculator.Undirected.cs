namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Centrality;

    /// <summary>
    /// Wraps the eigenvector centrality algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator finds the eigenvector centrality of vertices using the
    /// <see cref="EigenvectorCentralityAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class UndirectedEigenvectorCentralityCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Shared with every component's algorithm, so one dictionary holds scores for the whole
        /// graph.
        /// </summary>
        private Dictionary<TVertex, double>            mEigenvectorCentrality;
        private CentralityNormalization                mNormalization;

        /// <summary>
        /// Gets the eigenvector centrality index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its eigenvector centrality index.</value>
        public Dictionary<TVertex, double> EigenvectorCentrality
        {
            get { return mEigenvectorCentrality; }
        }

        /// <summary>
        /// Gets or sets the normalization type for the eigenvector centrality.
        /// </summary>
        /// <value>The normalization type.</value>
        public CentralityNormalization Normalization
        {
            get { return mNormalization; }
            set { mNormalization = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndirectedEigenvectorCentralityCalculator{TGraph,TComp,TVertex,TEdge}"/>
        /// class with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="eigenvectorCentrality">The component eigenvector centrality scores.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public UndirectedEigenvectorCentralityCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> eigenvectorCentrality,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, null, edgeWeight, cancelToken) {
            mEigenvectorCentrality = eigenvectorCentrality;
            // The default is Standard, which scales against 1/sqrt(2).
            mNormalization         = CentralityNormalization.Standard;
        }

        /// <summary>
        /// Perform the calculations.
        /// </summary>
        protected override void InternalCompute() {
            ThrowIfCancellationRequested();

            // Find eigenvector centrality
            ComputeEigenvectorCentralities();

            // Normalize centrality outputs
            NormalizeEigenvectorCentrality();
        }

        /// <summary>
        /// A relative tolerance of 0.1% for counting a component's eigenvalue as equal to the
        /// largest.
        /// </summary>
        private double EigenvalueEpsilon {
            /// Gets the epsilon used to compare eigenvalues.
            /// <value>The eigenvalue epsilon.</value>
            get { return 0.001; }
        }

        /// <summary>
        /// Every component must be scored before the largest eigenvalue is known. Only after that
        /// can the weaker components be set to zero.
        /// </summary>
        private void ComputeEigenvectorCentralities() {
            IList<TComp> components = ComponentList;
            var          maxLambda  = 0.0;
            var          lambdas
                = new List<double>(components.Count);
            for (var i = 0; i < components.Count; i++) {
                TComp comp = components[i];

                var eigenvectorCentralityMethod
                    = new EigenvectorCentralityAlgorithm<TComp, TVertex, TEdge>(
                        comp, mEigenvectorCentrality, EdgeWeight, GetCancellationToken());
                eigenvectorCentralityMethod.Compute();

                ThrowIfCancellationRequested();

                double lambda = eigenvectorCentralityMethod.Lambda;
                lambdas.Add(lambda);
                maxLambda = Math.Max(lambda, maxLambda);
            }

            double lambdaEpsilon  = EigenvalueEpsilon;
            // For example, a largest eigenvalue of 10 gives a cut-off of 9.99. If every eigenvalue
            // is 0, all components pass.
            double targetLambda   = maxLambda * (1.0 - lambdaEpsilon);

            var centralityCount = 0;
            for (var i = 0; i < components.Count; i++) {
                if (lambdas[i] >= targetLambda) {
                    centralityCount++;
                } else {
                    TComp comp = components[i];
                    foreach (TVertex v in comp.Vertices) {
                        mEigenvectorCentrality[v] = 0.0;
                    }
                }
            }
            
            // With several dominant components, scores are scaled by the square root of their
            // count. For example, 9 kept components give a scale of 3.
            if (centralityCount > 1) {
                var value = Math.Sqrt((double) centralityCount);
                SnaUtilities.NormalizeToValue(
                    mEigenvectorCentrality, VisitedGraph.Vertices, value);
            }
        }

        private void NormalizeEigenvectorCentrality() {
            TGraph visitedGraph = VisitedGraph;
            if (Normalization == CentralityNormalization.Sum) {
                SnaUtilities.NormalizeToSum(EigenvectorCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Maximum) {
                SnaUtilities.NormalizeToMaximum(EigenvectorCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Standard) {
                // Standard scales against 1/sqrt(2), about 0.7071.
                double value = 1.0 / Math.Sqrt(2.0);
                SnaUtilities.NormalizeToValue(EigenvectorCentrality, visitedGraph.Vertices, value);
            }
        }
    }
}
