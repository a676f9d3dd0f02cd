/*
 * Builds the k-core and cohesion computations for a clusters run over a graph whose direction must
 * match the settings. The constructor rejects a mismatch and keeps the settings and results
 * objects. The two calculator methods then read the flags and hand each calculator the graph, the
 * components, the results dictionaries to fill and the cancellation token. Undirected graphs get
 * k-cores and cohesion; directed graphs get k-cores twice and no cohesion, matching the
 * dictionaries ClustersResults allocates.
 */
#region

using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Sna.Controllers.Calculators;
using i2.Notebook.NuGraphJ.Computations;
using Computation=i2.Notebook.NuGraphJ.Computations.INgComputation;

#endregion

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Clusters {
    public sealed class ClustersController<TGraph, TVertex, TEdge> : SnaController<TGraph, TVertex, TEdge> 
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
            IHybridAdjacencyListGraph<TVertex, TEdge> where TVertex : class, INgIdentifiable where TEdge : IEdge<TVertex> {
        #region Constructor

        /// <summary>
        /// Passes null as the edge length to the base, since no calculator here takes one. The
        /// direction check runs only here: settings is kept by reference, so flags changed later
        /// are read by the calculator methods but not checked again.
        /// </summary>
        public ClustersController(TGraph visitedGraph, ClustersSettings settings,
            System.Func<TEdge, double> edgeWeight, ClustersResults<TVertex, TEdge> results,
            NgCancellationToken cancelToken) :
                base(visitedGraph, null, edgeWeight, cancelToken) {
            if (settings.DirectedEdges != visitedGraph.IsDirected) {
                throw new SnaSettingsException("Graph directionality incompatible with centrality settings.");
            }
            mSettings = settings;
            mResults = results;
        }

        #endregion

        #region Public properties

        public ClustersSettings Settings {
            get { return mSettings; }
        }

        public ClustersResults<TVertex, TEdge> Results {
            get { return mResults; }
        }

        #endregion

        #region CalculatorController implementation

        /// <summary>
        /// Results must be built from the same flags. ClustersResults allocates Coreness only with
        /// DoKCores, and the cohesion dictionaries only with DoCohesion on an undirected run;
        /// otherwise a calculator receives null. The weight function is passed only when
        /// EdgeWeights is set, and with neither flag on the list comes back empty.
        /// </summary>
        protected override IList<INgComputation> UndirectedCalculators<TComp>(IList<TComp> components) {
            var calcs = new List<INgComputation>();

            if (Settings.DoKCores) {
                Computation comp = new UndirectedKCoresCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph, 
                    components, Results.Coreness, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
                calcs.Add(comp);
            }
            if (Settings.DoCohesion) {
                Computation comp = new UndirectedCohesionCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.VertexCohesion, Results.EdgeCohesion, Results.CohesionCluster,
                    Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
                calcs.Add(comp);
            }
            return calcs;
        }

        /// <summary>
        /// The first calculator walks components and fills Coreness, and the second walks
        /// reversedComponents and fills InCoreness. DoCohesion is not read on this path.
        /// </summary>
        protected override IList<INgComputation> DirectedCalculators<TComp, TRevComp>(IList<TComp> components, IList<TRevComp> reversedComponents) {
            var calcs = new List<INgComputation>();

            if (Settings.DoKCores) {
                Computation comp = new DirectedKCoresCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.Coreness, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
                calcs.Add(comp);
                Computation comp2 = new DirectedKCoresCalculator<TGraph, TRevComp, TVertex, TEdge>(VisitedGraph,
                    reversedComponents, Results.InCoreness, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
                calcs.Add(comp2);
            }
            return calcs;
        }

        #endregion

        #region Fields

        private ClustersSettings mSettings;
        private ClustersResults<TVertex, TEdge> mResults;

        #endregion
    }
}
