/*
 * Exposes an undirected graph through the vertex and edge tests kept by FilteredAdaptorGraphBase,
 * so callers see only what passes those tests and the underlying graph is never copied. All
 * filtering happens in the two UEdges iterators. The degree and emptiness members, and the
 * adjacency members, are all built from those iterators. The edge-list members give this filtered
 * view, not VisitedGraph, to GraphUtilities, so their results also reflect the filters.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    public sealed class FilteredUndirectedGraph<TGraph, TVertex, TEdge>
        : FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>
            , IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public FilteredUndirectedGraph(TGraph visitedGraph,
            Predicate<TVertex> vertexPredicate,
            Predicate<TEdge> edgePredicate)
                : base(visitedGraph, vertexPredicate, edgePredicate)
        {
        }

        #region edge list graph

        public int EdgeCount
        {
            get
            {
                return GraphUtilities.GetEdgeCount<FilteredUndirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false);
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return GraphUtilities.GetIsEdgesEmpty<FilteredUndirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false);
            }
        }

        public IEnumerable<TEdge> Edges
        {
            get
            {
                return GraphUtilities.GetEdges<FilteredUndirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false);
            }
        }

        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<FilteredUndirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, e, false);
        }

        #endregion

        #region adjacency degree

        /// <summary>
        /// Adjacency in an undirected view is the undirected neighbourhood, so each adjacency
        /// member forwards to its U counterpart.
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

        #region undirected degree

        /// <summary>
        /// Counts by walking the filtered edges, so each call costs a full enumeration. A self-loop
        /// adds two because both of its ends touch v. For example, with one edge v-w and one loop
        /// v-v, the count goes 1, then 2 and 3, giving 3.
        /// </summary>
        public int UDegree(TVertex v)
        {
            int count = 0;
            foreach (TEdge e in UEdges(v))
            {
                ++count;
                if (GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
                {
                    ++count;
                }
            }
            return count;
        }

    #pragma warning disable 0168
        public bool IsUEdgesEmpty(TVertex v)
        {
            foreach (TEdge e in UEdges(v))
            {
                return false;
            }
            return true;
        }
    #pragma warning restore 0168

        /// <summary>
        /// This is a lazy iterator, so the tests run during enumeration, not when the method is
        /// called. A vertex that fails its test yields nothing at all. Otherwise each incident edge
        /// is checked with the TestEdge overload that also takes v.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            if (TestVertex(v))
            {
                foreach (TEdge e in VisitedGraph.UEdges(v))
                {
                    if (TestEdge(e, v))
                    {
                        yield return e;
                    }
                }
            }
        }

        /// <summary>
        /// Both endpoints are checked first, so the sequence is empty if either is filtered out.
        /// After that each connecting edge goes only through TestEdgePredicate.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            if (TestVertex(u) && TestVertex(v))
            {
                foreach (TEdge e in VisitedGraph.UEdges(u, v))
                {
                    if (TestEdgePredicate(e))
                    {
                        yield return e;
                    }
                }
            }
        }

        #endregion
    }
}
