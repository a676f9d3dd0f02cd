namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators {
    using System;
    using System.Collections.Generic;
    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Sna.Clusters;

    /// <summary>
    /// Wraps the undirected cohesion clustering algorithm.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TComp">The component type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// <para>
    /// This calculator clusters vertices using the
    /// <see cref="CohesionClusterAlgorithm{TGraph,TVertex,TEdge}"/> class.
    /// </para>
    /// </remarks>
    public sealed class UndirectedCohesionCalculator<TGraph, TComp, TVertex, TEdge>
        : CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// All maps are shared with every component's cluster algorithm.
        /// </summary>
        private Dictionary<TVertex, double>            mVertexCohesion;
        private Dictionary<TEdge, double>              mEdgeCohesion;
        /// <summary>
        /// The cluster map may be null; clustering ids and renumbering are then skipped, while
        /// cohesion is still computed.
        /// </summary>
        private Dictionary<TVertex, int>               mVertexCluster;
        /// <summary>
        /// Running total of clusters seen so far; it is used as the id offset for the next
        /// component.
        /// </summary>
        private int                                    mClusterCount;

        /// <summary>
        /// Gets the cohesion index of all vertices.
        /// </summary>
        /// <value>A mapping from the vertex to its cohesion index.</value>
        public Dictionary<TVertex, double> VertexCohesion
        {
            get { return mVertexCohesion; }
        }

        /// <summary>
        /// Gets the cohesion index of all edges.
        /// </summary>
        /// <value>A mapping from the edge to its cohesion index.</value>
        public Dictionary<TEdge, double> EdgeCohesion
        {
            get { return mEdgeCohesion; }
        }

        /// <summary>
        /// Gets the mapping from vertices to clusters.
        /// </summary>
        /// <value>The vertex cluster id map.</value>
        public Dictionary<TVertex, int> VertexCluster
        {
            get { return mVertexCluster; }
        }

        /// <summary>
        /// Gets the number of clusters over all components.
        /// </summary>
        /// <value>The cluster count.</value>
        public int ClusterCount
        {
            get { return mClusterCount; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndirectedCohesionCalculator{TGraph,TComp,TVertex,TEdge}"/> class
        /// with the specified graph and parameters.
        /// </summary>
        /// <param name="visitedGraph">The graph to perform the calculations on.</param>
        /// <param name="componentList">The list of components to process.</param>
        /// <param name="vertexCohesion">The component vertex cohesion scores.</param>
        /// <param name="edgeCohesion">The component edge cohesion scores.</param>
        /// <param name="vertexCluster">The cluster ids of each of the components.</param>
        /// <param name="edgeWeight">The edge weight function.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        public UndirectedCohesionCalculator(
            TGraph visitedGraph, IList<TComp> componentList,
            Dictionary<TVertex, double> vertexCohesion,
            Dictionary<TEdge, double> edgeCohesion,
            Dictionary<TVertex, int> vertexCluster,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken
        ) : base(visitedGraph, componentList, null, edgeWeight, cancelToken) {
            mVertexCohesion     = vertexCohesion;
            mEdgeCohesion       = edgeCohesion;
            mVertexCluster      = vertexCluster;
            mClusterCount       = 0;
        }

        /// <summary>
        /// Perform the calculations.
        /// </summary>
        protected override void InternalCompute() {
            ThrowIfCancellationRequested();

            // For each component perform the calculations
            foreach (TComp comp in ComponentList) {
                // Find clusters
                ComputeComponentClusters(comp);

                ThrowIfCancellationRequested();
            }

            // Renumbering needs the full cluster count, so it runs only after every component is
            // done.
            if ((VertexCluster != null)) {
                RenumberClusterIds();
            }
        }

        private void ComputeComponentClusters(TComp comp) {
            var clusterMethod
                = new CohesionClusterAlgorithm<TComp, TVertex, TEdge>(
                    comp, mVertexCohesion, mEdgeCohesion, mVertexCluster,
                    EdgeWeight, GetCancellationToken());
            clusterMethod.Compute();

            ThrowIfCancellationRequested();

            if (mVertexCluster != null) {
                // Increment cluster count with contents of component
                foreach (TVertex v in comp.Vertices) {
                    // The algorithm gives ids local to the component. They are shifted by the
                    // clusters already counted so that ids stay unique. For example, local id 1
                    // after 3 earlier clusters becomes 4. Negative ids mean "no cluster" and are
                    // left alone.
                    int clusterId = mVertexCluster[v];
                    if (clusterId >= 0) {
                        mVertexCluster[v] = mClusterCount + clusterId;
                    }
                }
                
                mClusterCount += clusterMethod.ClusterCount;
            }
        }

        /// <summary>
        /// Reorders cluster ids by descending cohesion.
        /// </summary>
        private void RenumberClusterIds() {
            int numClusters = ClusterCount;
            int[] reorderedClusterId = new int[numClusters];
            for (var i = 0; i < numClusters; i++) {
                // default mapping
                reorderedClusterId[i] = i;
            }

            double[] clusterCohesion = new double[numClusters];
            foreach (TVertex v in VisitedGraph.Vertices) {
                int clusterId = mVertexCluster[v];
                if (clusterId >= 0) {
                    // Each cluster takes the cohesion of one of its vertices; the last vertex
                    // visited wins. This assumes all vertices in a cluster share one value.
                    clusterCohesion[clusterId] = mVertexCohesion[v];
                }
            }

            var comparer = new CohesionComparer(clusterCohesion);
            // After sorting, reorderedClusterId[k] holds the original id with the k-th highest
            // cohesion.
            NgArray.SortArray(
                reorderedClusterId, 0, numClusters, comparer);
            // The inverse permutation gives each original id its new one, its rank in cohesion.
            int[] newClusterId = new int[numClusters];
            for (var k = 0; k < numClusters; k++) {
                newClusterId[reorderedClusterId[k]] = k;
            }
            foreach (TVertex v in VisitedGraph.Vertices) {
                int clusterId = mVertexCluster[v];
                if (clusterId >= 0) {
                    mVertexCluster[v] = newClusterId[clusterId];
                }
            }
        }

        // ReSharper disable InconsistentNaming
        private class CohesionComparer : IComparer<int> {
            private double[] _cohesion;            
                        
            public CohesionComparer(double[] cohesion) {
                _cohesion = cohesion;
            }

            /// <summary>
            /// The comparison is reversed so that higher cohesion sorts first. Equal values compare
            /// as 0.
            /// </summary>
            public int Compare(int cluster1, int cluster2) {
                double cohesion1 = _cohesion[cluster1];
                double cohesion2 = _cohesion[cluster2];

                var result = 0;
                if (cohesion1 < cohesion2) {
                    result = 1;
                } else if (cohesion1 > cohesion2) {
                    result = -1;
                }
                return result;
            }
        }        
        // ReSharper restore InconsistentNaming
    }
}
