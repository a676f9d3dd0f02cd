/*
 * Extends the filtered directed view with in-edge queries, filtered with the same vertex and edge
 * tests as the inherited out-edge queries. In-degree and emptiness are computed by enumerating the
 * filtered in edges. Total degree combines the two filtered counts, so every value stays
 * consistent with what enumeration shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// Presents a filter adaptor layer around another bidirectional graph object.
    /// </summary>
    /// <typeparam name="TGraph">Adapted graph type.</typeparam>
    /// <typeparam name="TVertex">The graph vertex type parameter.</typeparam>
    /// <typeparam name="TEdge">The graph edge type parameter.</typeparam>
    public sealed class FilteredBidirectionalGraph<TGraph, TVertex, TEdge> : FilteredDirectedGraph<TGraph, TVertex, TEdge>, IBidirectionalVertexListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="visitedGraph">Underlying visited graph.</param>
        /// <param name="vertexPredicate">Vertex predicate.</param>
        /// <param name="edgePredicate">Edge predicate</param>
        public FilteredBidirectionalGraph(TGraph visitedGraph, Predicate<TVertex> vertexPredicate, Predicate<TEdge> edgePredicate)
            : base(visitedGraph, vertexPredicate, edgePredicate) {
        }

        #endregion

        #region IBidirectionalAdjacencyListGraph Members

        /// <inheritdoc cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.Degree"/>
        public int Degree(TVertex v) {
            // This is the sum of two filtered enumerations. For example, 3 visible out edges and 2
            // visible in edges give 5, and an edge listed on both sides counts twice.
            return OutDegree(v) + InDegree(v);
        }

        /// <inheritdoc cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InDegree"/>
        public int InDegree(TVertex v) {
            // This walks the filtered in edges, so the cost grows with v's unfiltered in-degree
            // rather than being a stored count.
            int degree = 0;
            foreach (TEdge edge in InEdges(v))
                ++degree;
            return degree;
        }

        /// <inheritdoc cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.IsInEdgesEmpty"/>
        public bool IsInEdgesEmpty(TVertex v) {
            // This stops at the first in edge that passes the filter.
            foreach (TEdge edge in InEdges(v))
                return false;
            return true;
        }

        /// <inheritdoc cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex)"/>
        public IEnumerable<TEdge> InEdges(TVertex v) {
            // The check on v is deferred until enumeration starts, exactly as in OutEdges.
            if (TestVertex(v))
                foreach (TEdge edge in VisitedGraph.InEdges(v)) {
                    // For an in edge, the end opposite v is the source, so a hidden source removes
                    // the edge.
                    if (TestEdge(edge, v))
                        yield return edge;
                }
        }

        /// <inheritdoc cref="IBidirectionalAdjacencyListGraph{TVertex,TEdge}.InEdges(TVertex,TVertex)"/>
        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v) {
            // Both endpoints are tested before enumeration, which leaves only the edge predicate
            // to apply to each edge below.
            if (TestVertex(u) && TestVertex(v))
                foreach (TEdge edge in VisitedGraph.InEdges(u, v)) {
                    if (TestEdgePredicate(edge))
                        yield return edge;
                }
        }

        #endregion
    }
}
