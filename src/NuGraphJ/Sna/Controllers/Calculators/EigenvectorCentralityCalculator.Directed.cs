namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Centrality;

    /// <summary>
    /// Wraps the Kleinberg (directed eigenvector) centrality algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator finds the Kleinberg centrality of vertices using the
    /// <see cref="KleinbergCentralityAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class DirectedEigenvectorCentralityCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Hub and authority maps are shared by every component's algorithm and hold scores for the
        /// whole graph.
        /// </summary>
        private Dictionary<TVertex, double>            mHubCentrality;
        private Dictionary<TVertex, double>            mAuthorityCentrality;
        /// <summary>
        /// Either error list may be null; a null list turns off that check.
        /// </summary>
        private List<TVertex>                          mHitsErrorA;
        private List<TVertex>                          mHitsErrorB;
        private CentralityNormalization                mNormalization;

        /// <summary>
        /// Gets the hub centrality index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its hub centrality index.</value>
        public Dictionary<TVertex, double> HubCentrality
        {
            get { return mHubCentrality; }
        }

        /// <summary>
        /// Gets the authority centrality index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its authority centrality index.</value>
        public Dictionary<TVertex, double> AuthorityCentrality
        {
            get { return mAuthorityCentrality; }
        }

        /// <summary>
        /// Gets the list of vertices that did not fully satisfy condition A.
        /// </summary>
        /// <value>The HITS error A list.</value>
        public List<TVertex> HitsErrorA
        {
            get { return mHitsErrorA; }
        }

        /// <summary>
        /// Gets the list of vertices that did not fully satisfy condition B.
        /// </summary>
        /// <value>The HITS error B list.</value>
        public List<TVertex> HitsErrorB
        {
            get { return mHitsErrorB; }
        }

        /// <summary>
        /// Gets or sets the normalization type for the hub and authority centrality.
        /// </summary>
        /// <value>The normalization type.</value>
        public CentralityNormalization Normalization
        {
            get { return mNormalization; }
            set { mNormalization = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectedEigenvectorCentralityCalculator{TGraph,TComp,TVertex,TEdge}"/>
        /// class with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="hubCentrality">The component hub centrality scores.</param>
        /// <param name="authorityCentrality">The component authority centrality scores.</param>
        /// <param name="hitsErrorA">The list of vertices that did not fully satisfy condition A.</param>
        /// <param name="hitsErrorB">The list of vertices that did not fully satisfy condition B.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public DirectedEigenvectorCentralityCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> hubCentrality,
            Dictionary<TVertex, double> authorityCentrality,
            List<TVertex> hitsErrorA, List<TVertex> hitsErrorB,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, null, edgeWeight, cancelToken) {
            mHubCentrality       = hubCentrality;
            mAuthorityCentrality = authorityCentrality;
            mHitsErrorA          = hitsErrorA;
            mHitsErrorB          = hitsErrorB;
            // Unlike degree and closeness, this calculator defaults to Standard normalization.
            mNormalization       = CentralityNormalization.Standard;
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
        /// This is a relative tolerance: components whose eigenvalue is within 0.1% of the largest
        /// count as dominant.
        /// </summary>
        private double EigenvalueEpsilon {
            /// Gets the epsilon used to compare eigenvalues.
            /// <value>The eigenvalue epsilon.</value>
            get { return 0.001; }
        }

        /// <summary>
        /// Scores every component, then keeps only those whose eigenvalue is near the largest and
        /// sets the rest to zero. Because of this, all components must be computed before any can
        /// be kept or dropped.
        /// </summary>
        private void ComputeEigenvectorCentralities() {
            IList<TComp> components = ComponentList;
            var             maxLambda   = 0.0;
            var             lambdas     
                = new List<double>(components.Count);
            var             uniqueFlags = new List<bool>(components.Count);
            for (var i = 0; i < components.Count; i++) {
                TComp comp = components[i];

                var eigenvectorCentralityMethod
                    = new KleinbergCentralityAlgorithm<TComp, TVertex, TEdge>(
                        comp, mHubCentrality, mAuthorityCentrality, EdgeWeight, GetCancellationToken());
                eigenvectorCentralityMethod.Compute();

                // Each component's eigenvalue and uniqueness flag are read only after the
                // cancellation check, so the lists line up index for index with the component
                // list.
                ThrowIfCancellationRequested();
                
                double lambda = eigenvectorCentralityMethod.Lambda;
                lambdas.Add(lambda);
                maxLambda = Math.Max(lambda, maxLambda);
                
                bool uniqueFlag = eigenvectorCentralityMethod.UniqueSolution;
                uniqueFlags.Add(uniqueFlag);
            }

            double lambdaEpsilon = EigenvalueEpsilon;
            // For example, a largest eigenvalue of 4.0 gives a cut-off of 4.0 * 0.999 = 3.996.
            double targetLambda = maxLambda * (1.0 - lambdaEpsilon);

            var centralityCount = 0;

            for (var i = 0; i < components.Count; i++) {
                if (lambdas[i] >= targetLambda) {
                    centralityCount++;
                    // Condition B is checked only for dominant components whose solution is
                    // unique. Dominant components without a unique solution have all their
                    // vertices listed under error A.
                    if (uniqueFlags[i]) {
                        CheckConditionB(components[i]);
                    } else if (HitsErrorA != null) {
                        TComp comp = components[i];
                        foreach (TVertex v in comp.Vertices) {
                            HitsErrorA.Add(v);
                        }
                    }
                } else {
                    TComp comp = components[i];
                    foreach (TVertex v in comp.Vertices) {
                        // Components below the cut-off have their hub and authority scores set to
                        // zero for every vertex.
                        mHubCentrality[v]         = 0.0;
                        mAuthorityCentrality[v]   = 0.0;
                    }
                }
            }
            
            // When several components are kept, both maps are scaled by the square root of their
            // count. For example, 4 kept components give a scale of 2.
            if (centralityCount > 1) {
                double values = Math.Sqrt((double) centralityCount);
                SnaUtilities.NormalizeToValue(
                    mHubCentrality, VisitedGraph.Vertices, values);
                SnaUtilities.NormalizeToValue(
                    mAuthorityCentrality, VisitedGraph.Vertices, values);
            }
        }

        /// <summary>
        /// Lists the vertices whose hub score is near zero despite out-edges, or whose authority
        /// score is near zero despite in-edges. Each vertex is added at most once, because the loop
        /// moves on after the first failure.
        /// </summary>
        private void CheckConditionB(TComp comp) {
            if (HitsErrorB == null) {
                return;
            }
            
            double maxHub             = 0.0;
            double maxAuthority       = 0.0;
            foreach (TVertex v in comp.Vertices) {
                double hubIntensity   = HubCentrality[v];
                maxHub                = Math.Max(hubIntensity, maxHub);

                double authIntensity  = AuthorityCentrality[v];
                maxAuthority          = Math.Max(authIntensity, maxAuthority);
            }

            // The threshold is relative to the largest score in this component. For example, a
            // largest hub score of 0.5 gives a threshold of 0.000005.
            double epsilon            = 0.00001;
            double hubEpsilon         = epsilon * maxHub;
            double authorityEpsilon   = epsilon * maxAuthority;
            
            // Has a zero hub or authority value when it should be nonzero
            // Step condition B
            foreach (TVertex v in comp.Vertices) {
                // check hub
                double hubIntensity = HubCentrality[v];
                if (hubIntensity < hubEpsilon) {
                    int outDegree = comp.OutDegree(v);
                    if (outDegree > 0) {
                        // vertex has outgoing edges: should not be 0
                        HitsErrorB.Add(v);
                        continue;
                    }
                }

                // check authority
                double authorityIntensity = AuthorityCentrality[v];
                if (authorityIntensity < authorityEpsilon) {
                    int inDegree = comp.InDegree(v);
                    if (inDegree > 0) {
                        // vertex has incoming edges: should not be 0
                        HitsErrorB.Add(v);
                        continue;
                    }
                }
            }            
        }

        /// <summary>
        /// With Standard, both maps are scaled against 1.0.
        /// </summary>
        private void NormalizeEigenvectorCentrality() {
            TGraph visitedGraph = VisitedGraph;
            if (Normalization == CentralityNormalization.Sum) {
                SnaUtilities.NormalizeToSum(HubCentrality, visitedGraph.Vertices);
                SnaUtilities.NormalizeToSum(AuthorityCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Maximum) {
                SnaUtilities.NormalizeToMaximum(HubCentrality, visitedGraph.Vertices);
                SnaUtilities.NormalizeToMaximum(AuthorityCentrality, visitedGraph.Vertices);
            } else if (Normalization == CentralityNormalization.Standard) {
                double value = 1.0;
                SnaUtilities.NormalizeToValue(HubCentrality, visitedGraph.Vertices, value);
                SnaUtilities.NormalizeToValue(AuthorityCentrality, visitedGraph.Vertices, value);
            }
        }
    }
}
