/*
 * Specialises the component adaptor for directed graphs by computing components with a weakly
 * connected components algorithm, so vertices joined by edges in either direction share a
 * component. The one-argument constructor passes a null map, which makes the base class compute
 * the components and sort them by size. The two-argument form keeps a supplied map and its
 * numbering. Out-edge queries are forwarded unchanged to the wrapped graph.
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
	/// This class adapts a directed graph so that it
	/// looks like a directed graph with components.
	/// </summary>
	/// <typeparam name="TGraph">The graph type.</typeparam>
	/// <typeparam name="TVertex">The vertex type.</typeparam>
	/// <typeparam name="TEdge">The edge type.</typeparam>
	public class DirectedComponentGraph<TGraph, TVertex, TEdge> :
		ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>,
		IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
		where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectedComponentGraph&lt;TGraph, TVertex, TEdge&gt;"></see> class.
		/// </summary>
		/// <param name="visitedGraph">The visited graph.</param>
		public DirectedComponentGraph(TGraph visitedGraph) : 
			this(visitedGraph, null)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectedComponentGraph&lt;TGraph, TVertex, TEdge&gt;"></see> class.
		/// </summary>
		/// <param name="visitedGraph">The visited graph.</param>
		/// <param name="componentMap">The component map.</param>
		public DirectedComponentGraph(TGraph visitedGraph, IDictionary<TVertex, int> componentMap) : 
			base (visitedGraph, componentMap)
		{
		}

		#endregion Constructor

		#region Private Methods

		/// <summary>
		/// Called from the base constructor while it is still running, so it may rely only on
		/// VisitedGraph, which is assigned before the call. The returned count sizes the component
		/// list, so it must be greater than every id written into vertexComponent.
		/// </summary>
		protected override int BuildComponentMap(IDictionary<TVertex, int> vertexComponent)
		{
			int components = AlgorithmUtilities.WeaklyConnectedComponents<TGraph, TVertex, TEdge>(VisitedGraph, vertexComponent);

			return components;
		}

		#endregion Private Methods

		#region IDirectedAdjacencyListGraph Members

		/// <summary>
		/// Returns the out-degree (the number of out-edges) of the specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The number of edges having <paramref name="v"/> as their source.
		/// </returns>
		public int OutDegree(TVertex v)
		{
			// Forwarded to the whole wrapped graph, with no check that v belongs to the current
			// component; the other out-edge methods below behave the same way.
			return VisitedGraph.OutDegree(v);
		}
		/// <summary>
		/// Determines whether a vertex has no out-edges.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// <b>true</b> if the vertex has no out-edges.
		/// </returns>
		public bool IsOutEdgesEmpty(TVertex v)
		{
			return VisitedGraph.IsOutEdgesEmpty(v);
		}
		/// <summary>
		/// Returns the set of out-edges of a specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The set of out-edges of a specified vertex.
		/// </returns>
		public IEnumerable<TEdge> OutEdges(TVertex v)
		{
			return VisitedGraph.OutEdges(v);
		}
		/// <summary>
		/// Returns the set of edges that connect the
		/// source vertex to the target vertex.
		/// </summary>
		/// <param name="u">The source vertex.</param>
		/// <param name="v">The target vertex.</param>
		/// <returns>
		/// The set of edges that connect the source vertex
		/// to the target vertex. Each resulting edge will
		/// have <paramref name="u"/> as its source and
		/// <paramref name="v"/> as its target.
		/// </returns>
		public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
		{
			return VisitedGraph.OutEdges(u, v);
		}

		#endregion IDirectedAdjacencyListGraph Members
	}
}
