/*
 * Builds one list of computations covering both the clusters and the centrality measures, choosing
 * calculators by the graph's direction and the settings' flags. The constructor rejects a graph
 * whose direction differs from DirectedEdges, and keeps the settings, results and both edge
 * functions. Each calculator gets the graph, the components, the results dictionaries it fills and
 * the cancellation token; centrality calculators also get the Normalization setting. Edge lengths
 * and weights are passed only when their flags are on. Directed runs add a second calculator over
 * reversedComponents for k-cores, degree and closeness, writing to the In-prefixed dictionaries.
 */
#region

using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Sna.Controllers.Calculators;
using i2.Notebook.NuGraphJ.Computations;
using Computation = i2.Notebook.NuGraphJ.Computations.INgComputation;

#endregion

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Omnibus {
    public sealed class OmnibusController<TGraph, TVertex, TEdge> : SnaController<TGraph, TVertex, TEdge> 
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
            IHybridAdjacencyListGraph<TVertex, TEdge> where TVertex : class, INgIdentifiable where TEdge : IEdge<TVertex> {
        #region Constructor

        /// <summary>
        /// Unlike the clusters controller, this one passes both edgeLength and edgeWeight to the
        /// base, since closeness and betweenness take lengths. The direction check is made once
        /// here, against a settings object kept by reference.
        /// </summary>
        public OmnibusController(TGraph visitedGraph, OmnibusSettings settings,
            System.Func<TEdge, double> edgeLength, System.Func<TEdge, double> edgeWeight, OmnibusResults<TVertex, TEdge> results,
            NgCancellationToken cancelToken) :
                base(visitedGraph, edgeLength, edgeWeight, cancelToken) {
            if (settings.DirectedEdges != visitedGraph.IsDirected) {
                throw new SnaSettingsException("Graph directionality incompatible with centrality settings.");
            }
            mSettings = settings;
            mResults = results;
        }

        #endregion

        #region Public properties

        public OmnibusSettings Settings {
            get { return mSettings; }
        }

        public OmnibusResults<TVertex, TEdge> Results {
            get { return mResults; }
        }

        #endregion

        #region CalculatorController implementation

        /// <summary>
        /// Calculators are added in a fixed order (k-cores, degree, closeness, betweenness,
        /// eigenvector), each only when its flag is on. Results must hold a dictionary for every
        /// flag set, since each calculator receives the dictionary as found.
        /// </summary>
        protected override IList<INgComputation> UndirectedCalculators<TComp>(IList<TComp> components) {
            var calcs = new List<INgComputation>();

            if (Settings.DoKCores) {
                Computation comp = new UndirectedKCoresCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.Coreness, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
                calcs.Add(comp);
            }
            // Degree takes weights but never lengths; Normalization is set through an object
            // initializer once the calculator is constructed.
            if (Settings.DoDegreeCentrality) {
                Computation comp = new DegreeCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.DegreeCentrality, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }
            if (Settings.DoClosenessCentrality) {
                Computation comp = new ClosenessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph, 
                    components, Results.ClosenessCentrality, Settings.EdgeLengths ? EdgeLength : null,
                    Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }
            // Undirected betweenness uses the block calculator, which fills both the vertex and
            // the edge betweenness dictionaries.
            if (Settings.DoBetweennessCentrality) {
                Computation comp = new BlockBetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.BetweennessCentrality, Results.EdgeBetweennessCentrality,
                    Settings.EdgeLengths ? EdgeLength : null, Settings.EdgeWeights ? EdgeWeight : null,
                    GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }
            // Eigenvector takes weights but no lengths and writes the single EigenvectorCentrality
            // dictionary.
            if (Settings.DoEigenvectorCentrality) {
                Computation comp = new UndirectedEigenvectorCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.EigenvectorCentrality, Settings.EdgeWeights ? EdgeWeight : null,
                    GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }

            return calcs;
        }

        /// <summary>
        /// For example, with DoDegreeCentrality and DoClosenessCentrality on, this returns four
        /// calculators. Degree over components fills DegreeCentrality, degree over
        /// reversedComponents fills InDegreeCentrality, and closeness then repeats the same pair of
        /// passes.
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
            if (Settings.DoDegreeCentrality) {
                Computation comp = new DegreeCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.DegreeCentrality, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
                Computation comp2 = new DegreeCentralityCalculator<TGraph, TRevComp, TVertex, TEdge>(VisitedGraph,
                    reversedComponents, Results.InDegreeCentrality, Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp2);
            }
            if (Settings.DoClosenessCentrality) {
                Computation comp = new ClosenessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph, components, 
                    Results.ClosenessCentrality, Settings.EdgeLengths ? EdgeLength : null, Settings.EdgeWeights ? EdgeWeight : null,
                    GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
                Computation comp2 =
                    new ClosenessCentralityCalculator<TGraph, TRevComp, TVertex, TEdge>(VisitedGraph, reversedComponents, 
                    Results.InClosenessCentrality, Settings.EdgeLengths ? EdgeLength : null, Settings.EdgeWeights ? EdgeWeight : null,
                    GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp2);
            }
            // Betweenness runs once, over components only, with the non-block calculator, so it
            // has no In counterpart.
            if (Settings.DoBetweennessCentrality) {
                Computation comp = new BetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                    components, Results.BetweennessCentrality, Results.EdgeBetweennessCentrality,
                    Settings.EdgeLengths ? EdgeLength : null, Settings.EdgeWeights ? EdgeWeight : null,
                    GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }
            // The directed eigenvector calculator runs once over components and fills
            // HubCentrality and AuthorityCentrality instead of a single eigenvector dictionary.
            if (Settings.DoEigenvectorCentrality) {
                Computation comp =
                    new DirectedEigenvectorCentralityCalculator<TGraph, TComp, TVertex, TEdge>(VisitedGraph,
                        components, Results.HubCentrality, Results.AuthorityCentrality, null, null,
                        Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken()) {
                        Normalization = Settings.Normalization
                    };
                calcs.Add(comp);
            }

            return calcs;
        }

        #endregion

        #region Fields

        private OmnibusSettings mSettings;
        private OmnibusResults<TVertex, TEdge> mResults;

        #endregion
    }
}
