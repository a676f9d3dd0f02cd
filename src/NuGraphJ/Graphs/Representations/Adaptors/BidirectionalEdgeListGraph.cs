/*
 * Extends the directed edge-list adaptor with in-edge and total-degree queries, for wrapped graphs
 * that also keep in-edge lists. Out-edge queries are inherited from the directed adaptor. Every
 * in-edge query here forwards unchanged to the same wrapped graph. Because the class is sealed, it
 * is the end of this adaptor chain.
 */
using System.Collections;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// An adaptor to expose an <see cref="IBidirectionalVertexAndEdgeListGraph{TVertex,TEdge}"/> implementation
    /// </summary>
    /// <typeparam name="TGraph">Adapted graph type.</typeparam>
    /// <typeparam name="TVertex">Vertex type.</typeparam>
    /// <typeparam name="TEdge">Edge type.</typeparam>
    public sealed class BidirectionalEdgeListGraph<TGraph, TVertex, TEdge> : DirectedEdgeListGraph<TGraph, TVertex, TEdge>, IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Constructors

        /// <summary>
        /// The constraint on TGraph already requires in-edge support, so no check is needed here.
        /// The graph goes through the directed adaptor's constructor to the shared base.
        /// </summary>
        public BidirectionalEdgeListGraph(TGraph visitedGraph)
            : base(visitedGraph) {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the total number of edge ends adjacent to a
        /// given vertex.
        /// </summary>
        /// <param name="v">A vertex in this graph</param>
        /// <returns>Total number of edge ends adjacent to vertex.</returns>
        public int Degree(TVertex v) {
            // The wrapped graph decides how ends are counted. For example, a self-loop may add two
            // to this value if that graph counts both of its ends.
            return VisitedGraph.Degree(v);
        }

        /// <summary>
        /// Gets the total number of in-edge ends adjacent to a
        /// given vertex.
        /// </summary>
        /// <param name="v">A vertex in this graph</param>
        /// <returns>Total number of in-edges adjacent to vertex.</returns>
        public int InDegree(TVertex v) {
            // This is forwarded rather than counted from InEdges, so it is as cheap as the wrapped
            // graph's own in-degree.
            return VisitedGraph.InDegree(v);
        }

        /// <summary>
        /// Gets a value indicating whether the given vertex
        /// is the target of any edges.
        /// </summary>
        /// <param name="v">A vertex in this graph</param>
        /// <returns>A <c>true</c> value if this vertex does not have any
        /// in edges; a <c>false</c> value otherwise.</returns>
        public bool IsInEdgesEmpty(TVertex v) {
            // This is the in-edge counterpart of IsOutEdgesEmpty, and it is also answered entirely
            // by the wrapped graph.
            return VisitedGraph.IsInEdgesEmpty(v);
        }


        /// <summary>
        /// Gets an enumerable collection of in-edges of a given
        /// vertex.
        /// </summary>
        /// <param name="v">A vertex in this graph.</param>
        /// <returns>In vertices enumerable.</returns>
        public IEnumerable<TEdge> InEdges(TVertex v) {
            // The wrapped graph's own sequence is returned, with no filtering and no copying by
            // this adaptor.
            return VisitedGraph.InEdges(v);
        }

        /// <summary>
        /// Gets an enumerable object of the edges between two vertices.
        /// </summary>
        /// <param name="u">First vertex in directed graph.</param>
        /// <param name="v">Second vertex in directed graph.</param>
        /// <returns>Enumerable object of the edges between vertices <c>u</c> and <c>v</c>.</returns>
        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v) {
            // This asks the wrapped graph for edges between u and v from the in-edge side. Which
            // endpoint must be the target is left to that graph's definition of InEdges(u, v).
            return VisitedGraph.InEdges(u, v);
        }

        #endregion
    }
}
