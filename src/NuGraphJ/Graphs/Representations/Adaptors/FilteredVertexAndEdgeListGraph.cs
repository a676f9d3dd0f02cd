/*
 * Exposes only the edges of a vertex-and-edge-list graph that pass the base class tests. The lazy
 * Edges iterator is the single source for the count, emptiness and listing members.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// This adaptor filters the edges of a graph based on criteria specified
    /// by edge and vertex predicate implementations, allowing for visits to only include
    /// edges that satisfy the edge predicate.  
    /// </summary>
    public sealed class FilteredVertexAndEdgeListGraph<TGraph, TVertex, TEdge>
        : FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>
            , IVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public FilteredVertexAndEdgeListGraph(TGraph visitedGraph,
            Predicate<TVertex> vertexPredicate,
            Predicate<TEdge> edgePredicate)
                : base(visitedGraph, vertexPredicate, edgePredicate)
        {
        }

        #region edge list graph

        /// <summary>
        /// Each read enumerates and tests every edge of the visited graph, so it costs the full
        /// edge count, not a stored value.
        /// </summary>
        public int EdgeCount
        {
            get
            {
                int count = 0;
                foreach (TEdge e in Edges)
                {
                    ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// Stops at the first edge that passes, so an empty result is the only case that scans
        /// everything.
        /// </summary>
        public bool IsEdgesEmpty
        {
            get
            {
                foreach (TEdge e in Edges)
                {
                    return false;
                }
                return true;
            }
        }

        public IEnumerable<TEdge> Edges
        {
            get
            {
                foreach (TEdge e in VisitedGraph.Edges)
                {
                    if (TestEdge(e))
                    {
                        yield return e;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the visited graph first, so an edge it does not hold is rejected before any filter
        /// test runs.
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            if (VisitedGraph.ContainsEdge(e) == false)
            {
                return false;
            }
            return TestEdge(e);
        }

        #endregion
    }
}
