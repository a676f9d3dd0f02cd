using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Sna.Centrality;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators
{

	/// <summary>
	/// Class for block betweenness centrality calculation.
	/// </summary>
	public sealed class BlockBetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge> :
		BetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TVertex : class, INgIdentifiable
		where TEdge : IEdge< TVertex>
	{
		/// <summary>
		/// Creates a new instance of block betweenness centrality calculator.
		/// </summary>
		/// <param name="visitedGraph">graph to be analyzed.</param>
		/// <param name="componentList">list of components.</param>
		/// <param name="vertexBetweenness">out - vertex betweenness dictionary.</param>
		/// <param name="edgeBetweenness">out - edge betweenness dictionary.</param>
		/// <param name="edgeLength">edge length function.</param>
		/// <param name="edgeWeight">edge weight function.</param>
		/// <param name="cancelToken">cancel token used to cancel operation.</param>
		public BlockBetweennessCentralityCalculator(
			TGraph visitedGraph, 
			IList<TComp> componentList, 
			Dictionary<TVertex, double> vertexBetweenness, 
			Dictionary<TEdge, double> edgeBetweenness, 
			Func< TEdge, double> edgeLength, 
			Func< TEdge, double> edgeWeight,
			NgCancellationToken cancelToken)
			: base(visitedGraph, componentList, vertexBetweenness, edgeBetweenness, edgeLength, edgeWeight, cancelToken)
		{ }

		/// <summary>
		/// Uses the block betweenness algorithm instead; the DistanceScaling, BoundedDistance and
		/// MaxDistance settings are not passed to it, and base normalization still applies.
		/// </summary>
		protected override void ComputeBetweennessCentrality(TComp comp)
		{
			BlockBetweennessCentralityAlgorithm<TComp, TVertex, TEdge> bcalg;
			bcalg = new BlockBetweennessCentralityAlgorithm<TComp, TVertex, TEdge>(comp,
				VertexBetweenness, EdgeBetweenness,
				EdgeLength, EdgeWeight, 
				GetCancellationToken());
			bcalg.Compute();
			this.ThrowIfCancellationRequested();
		}
	}
}
