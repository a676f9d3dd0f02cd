/*
 * Adapts a bidirectional graph by computing its components through an undirected view and adding
 * in-edge and degree queries. Construction follows the directed adaptor, so a null map leads to
 * computed components sorted by size.
 */
#region Using Directives

using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;

#endregion Using Directives

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
	/// <summary>
	/// This class adapts a bidirectional graph so that it
	/// looks like a bidirectional graph with components.
	/// </summary>
	public sealed class BidirectionalComponentGraph<TGraph, TVertex, TEdge> :
		DirectedComponentGraph<TGraph, TVertex, TEdge>,
		IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
		where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="BidirectionalComponentGraph&lt;TGraph, TVertex, TEdge&gt;"></see> class.
		/// </summary>
		/// <param name="visitedGraph">The visited graph.</param>
		public BidirectionalComponentGraph(TGraph visitedGraph) : 
			this(visitedGraph, null)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="BidirectionalComponentGraph&lt;TGraph, TVertex, TEdge&gt;"></see> class.
		/// </summary>
		/// <param name="visitedGraph">The visited graph.</param>
		/// <param name="componentMap">The component map.</param>
		public BidirectionalComponentGraph(TGraph visitedGraph, IDictionary<TVertex, int> componentMap) : 
			base (visitedGraph, componentMap)
		{
		}

		#endregion Constructor

		#region Private Methods

		/// <summary>
		/// Replaces the weakly connected version inherited from DirectedComponentGraph. The graph
		/// is wrapped in UndirectedBidirectionalGraph and passed to ConnectedComponents, which
		/// fills vertexComponent and returns the count used to size the component list.
		/// </summary>
		protected override int BuildComponentMap(IDictionary<TVertex, int> vertexComponent)
		{
			UndirectedBidirectionalGraph<TGraph, TVertex, TEdge> graph = 
				new UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>(VisitedGraph);

			int components = AlgorithmUtilities.ConnectedComponents<UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(graph, vertexComponent);

			return components;
		}

		#endregion Private Methods

		#region IBidirectionalAdjacencyListGraph Members

		/// <summary>
		/// This and the in-edge queries below go straight to the wrapped graph and are not limited
		/// to the current component.
		/// </summary>
		public int Degree(TVertex v)
		{
			return VisitedGraph.Degree(v);
		}

		public int InDegree(TVertex v)
		{
			return VisitedGraph.InDegree(v);
		}

		public bool IsInEdgesEmpty(TVertex v)
		{
			return VisitedGraph.IsInEdgesEmpty(v);
		}

		public IEnumerable<TEdge> InEdges(TVertex v)
		{
			return VisitedGraph.InEdges(v);
		}

		public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
		{
			return VisitedGraph.InEdges(u, v);
		}

		#endregion IBidirectionalAdjacencyListGraph Members
	}
}
