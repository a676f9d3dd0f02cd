/*
 * Presents a wrapped undirected graph through vertex and edge predicates, without copying it.
 * Every incident-edge query first checks the vertex predicate on the endpoints asked about, then
 * filters the wrapped graph's edges lazily as they are enumerated. The adjacency members forward
 * to the undirected ones. The edge-list members hand this view, not the wrapped graph, to
 * GraphUtilities, so they work through the filtered queries. Because nothing is cached, each call
 * re-walks the wrapped graph and sees its current state.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    /// <summary>
    /// The wrapped graph must supply both a vertex list and undirected adjacency, because the
    /// filtered queries read VisitedGraph.UEdges.
    /// </summary>
    public sealed class FilteredUndirectedGraph
        <TGraph, TVertex, TEdge> :
        FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>,
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>,
                       IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Filters by vertex only; the edge predicate is passed on as null.
        /// </summary>
        public FilteredUndirectedGraph(
            TGraph visitedGraph,
            VertexPredicate<TVertex> vertexPredicate)
            : this(visitedGraph, vertexPredicate, null)
        {
        }

        /// <summary>
        /// Filters by edge only; the vertex predicate is passed on as null.
        /// </summary>
        public FilteredUndirectedGraph(
            TGraph visitedGraph,
            EdgePredicate<TVertex, TEdge> edgePredicate)
            : this(visitedGraph, null, edgePredicate)
        {
        }

        public FilteredUndirectedGraph(
            TGraph visitedGraph,
            VertexPredicate<TVertex> vertexPredicate,
            EdgePredicate<TVertex, TEdge> edgePredicate)
            : base(visitedGraph, vertexPredicate, edgePredicate)
        {
        }

        #region IEdgeListGraph<TVertex,TEdge> Members

        public int EdgeCount
        {
            get
            {
                // The generic arguments name this adaptor type, so the helper counts through the
                // filtered members rather than through the wrapped graph.
                return GraphUtilities.GetEdgeCount<
                    FilteredUndirectedGraph<TGraph, TVertex, TEdge>, 
                    TVertex, 
                    TEdge>(
                    this, 
                    false);
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return GraphUtilities.GetIsEdgesEmpty<
                    FilteredUndirectedGraph<TGraph, TVertex, TEdge>, 
                    TVertex, 
                    TEdge>(
                    this, 
                    false);
            }
        }

        public IEnumerable<TEdge> Edges
        {
            get
            {
                return GraphUtilities.GetEdges<
                    FilteredUndirectedGraph<TGraph, TVertex, TEdge>, 
                    TVertex, 
                    TEdge>(
                    this, 
                    false);
            }
        }

        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<
                FilteredUndirectedGraph<TGraph, TVertex, TEdge>, TVertex, 
                TEdge>(
                this, 
                e, 
                false);
        }

        #endregion

        #region IAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Adjacency in this view is undirected adjacency, so the degree follows the self-loop
        /// counting rule in UDegree.
        /// </summary>
        public int AdjDegree(TVertex v)
        {
            return UDegree(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return IsUEdgesEmpty(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return UEdges(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return UEdges(u, v);
        }

        #endregion

        #region IUndirectedAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Counts by enumerating the filtered incident edges, so each call costs one pass over the
        /// wrapped graph's edges at v.
        /// </summary>
        public int UDegree(TVertex v)
        {
            var count = 0;
            foreach (var e in UEdges(v))
            {
                ++count;
                // A self-loop touches v at both ends, so it adds two: one ordinary edge plus one
                // self-loop gives a degree of 3.
                if (GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
                    ++count;
            }
            return count;
        }

        public bool IsUEdgesEmpty(TVertex v)
        {
            // Returns at the first edge the filters accept, so it never enumerates the rest.
            foreach (var e in UEdges(v))
            {
                return false;
            }
            return true;
        }

        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            // A vertex that fails the predicate is hidden along with all its edges, so the
            // sequence is empty instead of an error.
            if (TestVertex(v))
            {
                foreach (TEdge e in VisitedGraph.UEdges(v))
                {
                    // Uses the two-argument edge test, which also receives the vertex the query
                    // came from.
                    if (TestEdge(e, v))
                        yield return e;
                }
            }
        }

        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            // Both endpoints must pass the vertex predicate before any edge between them is looked
            // at.
            if (TestVertex(u) && TestVertex(v))
            {
                foreach (TEdge e in VisitedGraph.UEdges(u, v))
                {
                    // Only the edge predicate is applied here, because both vertices have already
                    // been checked above.
                    if (TestEdgePredicate(e))
                        yield return e;
                }
            }
        }

        #endregion
    }
}
