using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;

namespace i2.Notebook.NuGraphJ.Sna.Controllers
{
	/// <summary>
	/// Base for graph analysis controllers: splits the visited graph into connected components and
	/// runs the calculators a subclass builds for those components, choosing the directed or
	/// undirected path from VisitedGraph.IsDirected.
	/// </summary>
	public abstract class SnaController<TGraph, TVertex, TEdge>
		: GraphAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IHybridAdjacencyListGraph<TVertex, TEdge>
		where TVertex : class, INgIdentifiable
		where TEdge : IEdge<TVertex>
	{
		private Func<TEdge, double> mEdgeLength;
		private Func<TEdge, double> mEdgeWeight;
		private bool mParallelInvoke;

		public Func<TEdge, double> EdgeLength { get { return mEdgeLength; } }
		public Func<TEdge, double> EdgeWeight { get { return mEdgeWeight; } }

		/// <summary>
		/// A value indicating if calculations are performed in parallel.
		/// </summary>
		public bool ParallelInvoke
		{
			get { return mParallelInvoke; }
			set { mParallelInvoke = value; }
		}

		/// <summary>
		/// Constructs a SnaController instance.
		/// </summary>
		/// <param name="visitedGraph">The target graph.</param>
		/// <param name="edgeLength">Optional edge length.
		///     Defaults to unit length if not specified.</param>
		/// <param name="edgeWeight">Optional edge weight.
		///     Defaults to unit weight if not specified.</param>
		/// <param name="cancelToken">Optional cancellation token.</param>
		protected SnaController(TGraph visitedGraph, Func<TEdge, double> edgeLength,
			Func<TEdge, double> edgeWeight, NgCancellationToken cancelToken)
			: base(visitedGraph, cancelToken)
		{
			// Calculations run in parallel unless a caller sets ParallelInvoke to false before
			// Compute.
			mParallelInvoke = true;
			mEdgeLength = edgeLength;
			if (edgeLength == null)
				mEdgeLength = GetUnitEdgeValue;
			mEdgeWeight = edgeWeight;
			if (edgeWeight == null)
				mEdgeWeight = GetUnitEdgeValue;
		}

		protected override void InternalCompute()
		{
			// The directionality of the visited graph alone chooses the path; a subclass may
			// reject settings that disagree with it.
			IList<INgComputation> calculators = VisitedGraph.IsDirected
				? CreateDirectedCalculators()
				: CreateUndirectedCalculators();

			if (ParallelInvoke)
			{
				NgParallel.InvokeComputations(calculators);
			}
			else
			{
				// Sequential path: calculators run in list order, each finishing before the next
				// starts.
				for (int i = 0; i < calculators.Count; ++i)
					calculators[i].Compute();
			}
		}

		private IList<INgComputation> CreateUndirectedCalculators()
		{
			// Maps each vertex to the index of its connected component; sized to the vertex count
			// because every vertex gets an entry.
			var componentMap = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);

			// Find the connected components.
			var ccAlgorithm = new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(
				VisitedGraph, componentMap, GetCancellationToken());
			// Must run before ConnectedComponents below, which reads the component map filled
			// here.
			ccAlgorithm.Compute();

			var factory = new UGraphFactory<TVertex, TEdge>();
			List<UGraph<TVertex, TEdge>> components
				= AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge, UGraph<TVertex, TEdge>>(
					VisitedGraph, componentMap, factory);

			var calcs = UndirectedCalculators(components);
			return calcs;
		}

		private IList<INgComputation> CreateDirectedCalculators()
		{
			// Component map for the directed path; components are taken from an undirected view of
			// the graph.
			var componentMap = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);

			// Create an undirected access to the graph.
			var undirectedGraph
				= new UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>(VisitedGraph);

			// Find the connected components.
			var ccAlgorithm = new ConnectedComponentsAlgorithm
				<UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(
					undirectedGraph, componentMap, GetCancellationToken());
			// Components are found while ignoring edge direction, so each one is weakly connected:
			// two vertices share a component if any path joins them, whatever the edge directions.
			ccAlgorithm.Compute();

			var factory = new BGraphFactory<TVertex, TEdge>();
			// Components are built from the original directed graph, so edge directions are kept
			// inside each component.
			List<BGraph<TVertex, TEdge>> components
				= AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge, BGraph<TVertex, TEdge>>(
					VisitedGraph, componentMap, factory);

			// One reversed view per component, in the same order, so index i in both lists names
			// the same component.
			var reversedComponents = new List<ReversedBidirectionalGraph<BGraph<TVertex, TEdge>,
				TVertex, TEdge>>(components.Count);
			foreach (BGraph<TVertex, TEdge> comp in components)
			{
				reversedComponents.Add(
					new ReversedBidirectionalGraph<BGraph<TVertex, TEdge>, TVertex, TEdge>(comp));
			}

			// The two lists stay parallel; calculators given the reversed list see incoming edges
			// as outgoing.
			var calcs = DirectedCalculators(components, reversedComponents);
			return calcs;
		}

		/// <summary>
		/// Creates the undirected calculators.
		/// </summary>
		/// <typeparam name="TComp">The type of the components in the graph.</typeparam>
		/// <param name="components">The components.</param>
		/// <returns>Calculators to be performed in parallel.</returns>
		protected abstract IList<INgComputation> UndirectedCalculators<TComp>(IList<TComp> components)
			where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IUndirectedAdjacencyListGraph<TVertex, TEdge>;

		/// <summary>
		/// Creates the directed calculators.
		/// </summary>
		/// <typeparam name="TComp">The type of the components in the graph.</typeparam>
		/// <param name="components">The components.</param>
		/// <param name="reversedComponents">The reversed componentrs.</param>
		/// <returns>Calculators to be performed in parallel.</returns>
		protected abstract IList<INgComputation> DirectedCalculators<TComp, TRevComp>
			(IList<TComp> components, IList<TRevComp> reversedComponents)
			where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IBidirectionalAdjacencyListGraph<TVertex, TEdge>
			where TRevComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>,
			IBidirectionalAdjacencyListGraph<TVertex, TEdge>;

		private double GetUnitEdgeValue(TEdge e) { return 1; }
	}
}
