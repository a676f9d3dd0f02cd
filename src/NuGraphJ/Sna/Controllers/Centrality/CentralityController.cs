/*
 * Builds the set of centrality calculators that SnaController.InternalCompute then runs, in
 * parallel or one after another, over the graph's connected components. The constructor rejects
 * settings whose DirectedEdges flag disagrees with the graph. This keeps the base class's directed
 * or undirected branch matching the way the results object allocated its collections. Each
 * calculator is handed the result collections it fills, and the settings decide which edge
 * functions and tuning values reach it. No two calculators in one list are given the same
 * collection.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Sna.Controllers.Calculators;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Centrality
{
	public sealed class CentralityController<TGraph, TVertex, TEdge>
		: SnaController<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IHybridAdjacencyListGraph<TVertex, TEdge>
		where TVertex : class, INgIdentifiable
		where TEdge : IEdge<TVertex>
	{
		private CentralitySettings mSettings;
		private CentralityResults<TVertex, TEdge> mResults;

		public CentralitySettings Settings { get { return mSettings; } }
		public CentralityResults<TVertex, TEdge> Results { get { return mResults; } }

		public CentralityController(TGraph visitedGraph, CentralitySettings settings,
			Func<TEdge, double> edgeLength, Func<TEdge, double> edgeWeight,
			CentralityResults<TVertex, TEdge> results, NgCancellationToken cancelToken)
			: base(visitedGraph, edgeLength, edgeWeight, cancelToken)
		{
			// The base class chooses its branch from VisitedGraph.IsDirected, while
			// CentralityResults sizes its in-degree, in-closeness and hub/authority collections
			// from settings.DirectedEdges. Without this check, results built from these settings
			// could lack the collections the chosen branch hands to its calculators.
			if (settings.DirectedEdges != visitedGraph.IsDirected)
				throw new SnaSettingsException("Graph directionality incompatible with centrality settings.");

			mSettings = settings;
			// Only the reference is kept: calculators write straight into this object's
			// dictionaries, so callers read the values from the same instance they passed in.
			mResults = results;
		}

		// Creates a list of calculators that can operage for undirected graphs.
		protected override IList<INgComputation> UndirectedCalculators<TComp>(IList<TComp> components)
		{
			var result = new List<INgComputation>();
			if (Settings.DoDegreeCentrality)
			{
				// When EdgeWeights is off, null is passed instead of the controller's weight
				// function, so the unit default set up by the base constructor does not reach the
				// calculator.
				var degreeCalculator
					= new DegreeCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.DegreeCentrality,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				degreeCalculator.Normalization = Settings.Normalization;
				result.Add(degreeCalculator);
			}
			if (Settings.DoClosenessCentrality)
			{
				var closenessCalculator
					= new ClosenessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.ClosenessCentrality,
						Settings.EdgeLengths ? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				closenessCalculator.Normalization = Settings.Normalization;
				closenessCalculator.ClosenessUnreachability = Settings.ClosenessUnreachability;
				result.Add(closenessCalculator);
			}
			// This branch and the next are exclusive on BlockStructure, so at most one betweenness
			// calculator is added. Both get the same four tuning values and write vertex and edge
			// betweenness. The edge dictionary is null unless EdgeCentralities was set when the
			// results were built.
			if (Settings.DoBetweennessCentrality && Settings.BlockStructure)
			{
				var betweennessCalculator
					= new BlockBetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.BetweennessCentrality,
						Results.EdgeBetweennessCentrality, Settings.EdgeLengths
							? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null,
						GetCancellationToken());
				betweennessCalculator.Normalization = Settings.Normalization;
				betweennessCalculator.DistanceScaling = Settings.DistanceScaling;
				betweennessCalculator.BoundedDistance = Settings.BoundedDistance;
				betweennessCalculator.MaxDistance = Settings.MaxDistance;
				result.Add(betweennessCalculator);
			}
			if (Settings.DoBetweennessCentrality && !Settings.BlockStructure)
			{
				var betweennessCalculator
					= new BetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.BetweennessCentrality,
						Results.EdgeBetweennessCentrality, Settings.EdgeLengths
							? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null,
						GetCancellationToken());
				betweennessCalculator.Normalization = Settings.Normalization;
				betweennessCalculator.DistanceScaling = Settings.DistanceScaling;
				betweennessCalculator.BoundedDistance = Settings.BoundedDistance;
				betweennessCalculator.MaxDistance = Settings.MaxDistance;
				result.Add(betweennessCalculator);
			}
			if (Settings.DoEigenvectorCentrality)
			{
				// The undirected case gets a single eigenvector score per vertex, unlike the hub
				// and authority pair used for directed graphs.
				var eigenCalculator
					= new UndirectedEigenvectorCentralityCalculator<TGraph, TComp, TVertex, TEdge>
						(VisitedGraph, components, Results.EigenvectorCentrality,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				eigenCalculator.Normalization = Settings.Normalization;
				result.Add(eigenCalculator);
			}
			return result;
		}

		// Creates a list of calculators that can operage for directed graphs.
		protected override IList<INgComputation> DirectedCalculators<TComp, TRevComp>(
			IList<TComp> components, IList<TRevComp> reversedComponents)
		{
			var result = new List<INgComputation>();
			if (Settings.DoDegreeCentrality)
			{
				// Degree uses the components as given and writes to DegreeCentrality, while the
				// next calculator covers the reversed direction.
				var degreeCalculator
					= new DegreeCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.DegreeCentrality,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				degreeCalculator.Normalization = Settings.Normalization;
				result.Add(degreeCalculator);

				// The same calculator type is run over the reversed views of the same components
				// and fills InDegreeCentrality.
				var inDegreeCalculator
					= new DegreeCentralityCalculator<TGraph, TRevComp, TVertex, TEdge>(
						VisitedGraph, reversedComponents, Results.InDegreeCentrality,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				inDegreeCalculator.Normalization = Settings.Normalization;
				result.Add(inDegreeCalculator);
			}
			if (Settings.DoClosenessCentrality)
			{
				var closenessCalculator
					= new ClosenessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.ClosenessCentrality,
						Settings.EdgeLengths
							? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null,
						GetCancellationToken());
				closenessCalculator.Normalization = Settings.Normalization;
				closenessCalculator.ClosenessUnreachability = Settings.ClosenessUnreachability;
				result.Add(closenessCalculator);

				// Like in-degree, in-closeness reuses the closeness calculator on the reversed
				// components, with the same length, weight and unreachability settings.
				var inClosenessCalculator
					= new ClosenessCentralityCalculator<TGraph, TRevComp, TVertex, TEdge>(
						VisitedGraph, reversedComponents, Results.InClosenessCentrality,
						Settings.EdgeLengths ? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				inClosenessCalculator.Normalization = Settings.Normalization;
				inClosenessCalculator.ClosenessUnreachability = Settings.ClosenessUnreachability;
				result.Add(inClosenessCalculator);
			}
			// BlockStructure is not consulted here: directed graphs always get the plain
			// betweenness calculator.
			if (Settings.DoBetweennessCentrality)
			{
				var betweennessCalculator
					= new BetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>(
						VisitedGraph, components, Results.BetweennessCentrality,
						Results.EdgeBetweennessCentrality, Settings.EdgeLengths
							? EdgeLength : null,
						Settings.EdgeWeights ? EdgeWeight : null,
						GetCancellationToken());
				betweennessCalculator.Normalization = Settings.Normalization;
				betweennessCalculator.DistanceScaling = Settings.DistanceScaling;
				betweennessCalculator.BoundedDistance = Settings.BoundedDistance;
				betweennessCalculator.MaxDistance = Settings.MaxDistance;
				result.Add(betweennessCalculator);
			}
			if (Settings.DoEigenvectorCentrality)
			{
				// Fills hub and authority scores and the two HitsError lists. Those lists are null
				// unless ReportHitsErrors was set when the results were built.
				var eigenCalculator
					= new DirectedEigenvectorCentralityCalculator
						<TGraph, TComp, TVertex, TEdge>(VisitedGraph, components,
							Results.HubCentrality, Results.AuthorityCentrality,
							Results.HitsErrorA, Results.HitsErrorB,
							Settings.EdgeWeights ? EdgeWeight : null, GetCancellationToken());
				eigenCalculator.Normalization = Settings.Normalization;
				result.Add(eigenCalculator);
			}
			return result;
		}
	}
}
