/*
 * Exposes a graph that already has vertex lists and directed out-edge lists under the directed
 * vertex-and-edge-list interface. The wrapped graph is passed to the base adaptor at construction.
 * Every out-edge query is forwarded unchanged to that graph, so nothing is filtered or cached
 * here, and results always reflect the wrapped graph's current state.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// An adaptor to expose an <see cref="IDirectedAdjacencyListGraph{TVertex,TEdge}"/> implementation
    /// an <see cref="IDirectedVertexAndEdgeListGraph{TVertex,TEdge}"/> interface.
    /// </summary>
    /// <typeparam name="TGraph">Adapted graph type.</typeparam>
    /// <typeparam name="TVertex">Vertex type.</typeparam>
    /// <typeparam name="TEdge">Edge type.</typeparam>
    public class DirectedEdgeListGraph<TGraph, TVertex, TEdge> : EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge>, IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="visitedGraph">Underlying directed graph.</param>
        public DirectedEdgeListGraph(TGraph visitedGraph)
            : base(visitedGraph) {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the number of out edges of a given vertex.
        /// </summary>
        /// <param name="v">A vertex in directed graph.</param>
        /// <returns>Number of out edges of <c>v</c>.</returns>
        public int OutDegree(TVertex v) {
            // The count comes straight from the wrapped graph. It is not recomputed, so a vertex
            // the wrapped graph does not hold gets whatever answer that graph gives for it.
            return VisitedGraph.OutDegree(v);
        }

        /// <summary>
        /// Tests whether this vertex has any outgoing edges.
        /// </summary>
        /// <param name="v">A vertex to test.</param>
        /// <returns>A <c>true</c> value if the <paramref name="v"/> has no out edges;
        /// a <c>false</c> value otherwise.</returns>
        public bool IsOutEdgesEmpty(TVertex v) {
            // This is forwarded rather than derived from OutDegree, so it costs whatever the
            // wrapped graph's own emptiness check costs.
            return VisitedGraph.IsOutEdgesEmpty(v);
        }

        /// <summary>
        /// Gets an enumerable object of the out edges of a given vertex.
        /// </summary>
        /// <param name="v">A vertex in directed graph.</param>
        /// <returns>Enumerable object of the out edges of <c>v</c>.</returns>
        public IEnumerable<TEdge> OutEdges(TVertex v) {
            // The wrapped graph's sequence is returned as is, so enumerating it while that graph
            // changes behaves exactly as enumerating the wrapped graph would.
            return VisitedGraph.OutEdges(v);
        }

        /// <summary>
        /// Gets an enumerable object of the edges between two vertices.
        /// </summary>
        /// <param name="u">First vertex in directed graph.</param>
        /// <param name="v">Second vertex in directed graph.</param>
        /// <returns>Enumerable object of the edges between vertices <c>u</c> and <c>v</c>.</returns>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v) {
            // Only edges leaving u toward v are requested, so with parallel edges allowed this can
            // yield more than one edge, and it can yield none.
            return VisitedGraph.OutEdges(u, v);
        }

        #endregion
    }
}
