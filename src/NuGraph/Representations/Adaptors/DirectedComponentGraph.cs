/*
 * Treats each weakly connected component of a directed graph as a separate graph. Vertices share a
 * component when edges followed in either direction join them. The component map comes from the
 * library's weakly connected components routine, and out-edge queries pass through to the visited
 * graph. Components are sorted by default, so component 0 has the most vertices.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    /// <summary>
    /// Provides a graph that thinks of each weakly connected component of a directed graph as a graph.
    /// </summary>
    /// <typeparam name="TGraph">The graph type.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    /// <remarks>
    /// This class is not thread-safe.
    /// </remarks>
    public class DirectedComponentGraph<TGraph, TVertex, TEdge>
        : ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>,
        ISortableVertexListGraph<TVertex, TEdge>,
        IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Creates a <see cref="DirectedComponentGraph{TGraph, TVertex, TEdge}"/> on the given <paramref name="visitedGraph"/> with sorting the components.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        public DirectedComponentGraph(TGraph visitedGraph)
            : this(visitedGraph, true)
        {
        }

        /// <summary>
        /// Creates a <see cref="DirectedComponentGraph{TGraph, TVertex, TEdge}"/> on the given <paramref name="visitedGraph"/>
        /// with the given option to sort components.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        /// <param name="sortComponents">Indicates whether components should be sorted or not. Testing
        /// shows that sorting is pretty fast.</param>
        public DirectedComponentGraph(TGraph visitedGraph, bool sortComponents)
            : base(visitedGraph, sortComponents)
        {
        }

        /// <summary>
        /// Builds the component map via the weakly connected components algorithm.
        /// </summary>
        /// <param name="vertexComponent">A property map that associates a vertex with a vertex property.</param>
        protected override int BuildComponentMap(IDictionary<TVertex, int> vertexComponent)
        {
            // Fills vertexComponent with a component number per vertex and returns how many
            // components were found; the base class uses both to build and size its list. Example:
            // edges a→b and c→b with d alone give two components, {a, b, c} and {d}. This runs
            // during the base constructor.
            int numComponents = Algorithms.AlgorithmUtilities.WeaklyConnectedComponents<TGraph, TVertex, TEdge>(
                VisitedGraph, vertexComponent);
            return numComponents;
        }

        #region IDirectedIncidenceGraph<V,E> Members

        /// <summary>
        /// Returns the number of directed edges incident and out to the vertex <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public int OutDegree(TVertex v)
        {
            // Every out-edge of a vertex ends in the same weak component. For a vertex of the
            // current component, the visited graph's answer already matches that component.
            return VisitedGraph.OutDegree(v);
        }

        /// <summary>
        /// Determines whether or not the vertex <paramref name="v"/> has no out edges
        /// in the visited graph.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public bool IsOutEdgesEmpty(TVertex v)
        {
            // Passed straight through, for the same reason as OutDegree.
            return VisitedGraph.IsOutEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a collection of directed edges incident and out to the vertex <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="v">A vertex in the given graph.</param>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            // Returned unfiltered from the visited graph. For a vertex in the current component,
            // all targets lie in that component too.
            return VisitedGraph.OutEdges(v);
        }

        /// <summary>
        /// Returns a collection of directed edges incident to the vertices <paramref name="u"/> and <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="u">A vertex.</param>
        /// <param name="v">Another vertex.</param> 
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            // The same pass-through, for edges joining u to v.
            return VisitedGraph.OutEdges(u, v);
        }
        #endregion
    }
}
