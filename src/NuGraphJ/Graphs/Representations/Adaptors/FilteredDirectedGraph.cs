/*
 * Presents a directed graph as a filtered view: out-edge queries enumerate the wrapped graph's out
 * edges and keep those that pass the base class's vertex and edge tests. Degrees and emptiness
 * checks are derived by enumerating that filtered sequence, never by asking the wrapped graph. The
 * edge-list members hand this view itself to GraphUtilities. Adjacency members are aliases for the
 * out-edge members, so every query agrees on what is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// Presents a filter adaptor layer around another directed graph object.
    /// </summary>
    /// <typeparam name="TGraph">Adapted graph type.</typeparam>
    /// <typeparam name="TVertex">The graph vertex type parameter.</typeparam>
    /// <typeparam name="TEdge">The graph edge type parameter.</typeparam>
    public class FilteredDirectedGraph<TGraph, TVertex, TEdge> : FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>, IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="visitedGraph">Underlying visited graph.</param>
        /// <param name="vertexPredicate">Vertex predicate.</param>
        /// <param name="edgePredicate">Edge predicate</param>
        public FilteredDirectedGraph(TGraph visitedGraph, Predicate<TVertex> vertexPredicate, Predicate<TEdge> edgePredicate)
            : base(visitedGraph, vertexPredicate, edgePredicate) {
        }

        #endregion

        #region IEdgeListGraph Members

        /// <inheritdoc cref="IEdgeListGraph{TVertex,TEdge}.EdgeCount"/>
        public int EdgeCount {
            // Passing this view, not VisitedGraph, means the helper reaches edges only through the
            // filtered members. The meaning of the false argument lies in GraphUtilities.
            get { return GraphUtilities.GetEdgeCount<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        /// <inheritdoc cref="IEdgeListGraph{TVertex,TEdge}.IsEdgesEmpty"/>
        public bool IsEdgesEmpty {
            get { return GraphUtilities.GetIsEdgesEmpty<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        /// <inheritdoc cref="IEdgeListGraph{TVertex,TEdge}.Edges"/>
        public IEnumerable<TEdge> Edges {
            // Because the helper is given this view, the edges it produces are limited to those
            // the filtered out-edge queries expose.
            get { return GraphUtilities.GetEdges<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        /// <inheritdoc cref="IEdgeListGraph{TVertex,TEdge}.ContainsEdge(TEdge)"/>
        public bool ContainsEdge(TEdge e) {
            return GraphUtilities.GetContainsEdge<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, e, false);
        }

        #endregion

        #region IAdjacencyListGraph Members

        /// <inheritdoc cref="IAdjacencyListGraph{TVertex,TEdge}.AdjDegree"/>
        public int AdjDegree(TVertex v) {
            // In a directed view, adjacency means outgoing, so each adjacency member forwards to
            // its out-edge counterpart.
            return OutDegree(v);
        }

        /// <inheritdoc cref="IAdjacencyListGraph{TVertex,TEdge}.IsAdjEdgesEmpty"/>
        public bool IsAdjEdgesEmpty(TVertex v) {
            return IsOutEdgesEmpty(v);
        }

        /// <inheritdoc cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges"/>
        public IEnumerable<TEdge> AdjEdges(TVertex v) {
            return OutEdges(v);
        }

        /// <inheritdoc cref="IAdjacencyListGraph{TVertex,TEdge}.AdjEdges"/>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v) {
            return OutEdges(u, v);
        }

        #endregion

        #region IDirectedAdjacencyListGraph Members

        /// <inheritdoc cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutDegree"/>
        public int OutDegree(TVertex v) {
            // The filtered degree is counted by enumeration, which costs one test per unfiltered
            // out edge of v. For example, 5 out edges with 2 to hidden vertices gives 3.
            int degree = 0;
            foreach (TEdge edge in OutEdges(v))
                ++degree;
            return degree;
        }

        /// <inheritdoc cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.IsOutEdgesEmpty"/>
        public bool IsOutEdgesEmpty(TVertex v) {
            // This returns as soon as one edge passes. It may still test every out edge when all
            // of them are hidden.
            foreach (TEdge edge in OutEdges(v))
                return false;
            return true;
        }

        /// <inheritdoc cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex)"/>
        public IEnumerable<TEdge> OutEdges(TVertex v) {
            // A hidden v yields an empty sequence. Because this is an iterator, the test runs on
            // the first MoveNext, not when OutEdges is called.
            if (TestVertex(v))
                foreach (TEdge edge in VisitedGraph.OutEdges(v)) {
                    // Since v already passed, TestEdge only needs to test the target and the edge
                    // predicate.
                    if (TestEdge(edge, v))
                        yield return edge;
                }
        }

        /// <inheritdoc cref="IDirectedAdjacencyListGraph{TVertex,TEdge}.OutEdges(TVertex,TVertex)"/>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v) {
            // Both endpoints are tested once before enumeration, so each edge needs only the edge
            // predicate. If either endpoint is hidden, the result is empty.
            if (TestVertex(u) && TestVertex(v))
                foreach (TEdge edge in VisitedGraph.OutEdges(u, v)) {
                    if (TestEdgePredicate(edge))
                        yield return edge;
                }
        }

        #endregion
    }
}
