/*
 * Presents a wrapped graph's vertex and edge lists through vertex and edge predicates. Edges are
 * filtered lazily from the wrapped graph's edge list on every enumeration. The count and emptiness
 * checks are built on that same enumeration, so they always agree with Edges.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class FilteredVertexAndEdgeListGraph
        <TGraph, TVertex, TEdge> :
        FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>,
        IVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public FilteredVertexAndEdgeListGraph(
            TGraph visitedGraph,
            VertexPredicate<TVertex> vertexPredicate)
            : this(visitedGraph, vertexPredicate, null)
        {
        }

        public FilteredVertexAndEdgeListGraph(
            TGraph visitedGraph,
            EdgePredicate<TVertex, TEdge> edgePredicate)
            : this(visitedGraph, null, edgePredicate)
        {
        }

        public FilteredVertexAndEdgeListGraph(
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
                // Counts by walking the whole filtered sequence, so the cost is proportional to
                // the wrapped graph's edge count on every call.
                var count = 0;
                foreach (var e in Edges)
                {
                    ++count;
                }
                return count;
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                // Stops at the first edge that passes the filters.
                foreach (var e in Edges)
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
                        yield return e;
                }
            }
        }

        public bool ContainsEdge(TEdge e)
        {
            // An edge the wrapped graph does not hold is rejected before the predicates run, so
            // they only ever see real edges.
            if (!VisitedGraph.ContainsEdge(e))
                return false;
            else
                return TestEdge(e);
        }

        #endregion
    }
}
