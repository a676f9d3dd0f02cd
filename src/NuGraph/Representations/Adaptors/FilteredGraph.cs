/*
 * Wraps a directed or two-way graph and exposes only the vertices and edges that its tests accept,
 * working out every answer from the wrapped graph instead of copying it. Outgoing and incoming
 * edge lists are lazy filtered iterators. Degree and emptiness checks enumerate those iterators,
 * adjacency queries forward to the outgoing ones, and whole-graph edge queries go to
 * GraphUtilities with this view as the graph.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;


namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    /// <summary>
    /// This class adds no fields and caches nothing, so changes to the wrapped graph show up on the
    /// next enumeration.
    /// </summary>
    public class FilteredDirectedGraph<TGraph, TVertex, TEdge> :
      FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>,
      IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public FilteredDirectedGraph(
          TGraph visitedGraph, VertexPredicate<TVertex> vertexPredicate
          ) : this(visitedGraph, vertexPredicate, null) { }

        public FilteredDirectedGraph(
          TGraph visitedGraph, EdgePredicate<TVertex, TEdge> edgePredicate
          ) : this(visitedGraph, null, edgePredicate) { }

        /// <summary>
        /// The two shorter constructors chain here and pass null for the test they leave out, so
        /// all setup happens in the base constructor.
        /// </summary>
        public FilteredDirectedGraph(
          TGraph visitedGraph,
          VertexPredicate<TVertex> vertexPredicate,
          EdgePredicate<TVertex, TEdge> edgePredicate
          ) : base(visitedGraph, vertexPredicate, edgePredicate)
        {
        }


        #region IEdgeListGraph Members
        public int EdgeCount
        {
            get { return GraphUtilities.GetEdgeCount<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        public bool IsEdgesEmpty
        {
            get { return GraphUtilities.GetIsEdgesEmpty<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        public IEnumerable<TEdge> Edges
        {
            get { return GraphUtilities.GetEdges<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<FilteredDirectedGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, e, false);
        }
        #endregion

        #region IAdjacencyListGraph Members
        /// <summary>
        /// In a directed view the adjacent edges of a vertex are its outgoing edges, so these four
        /// members forward to the Out versions and share their filtering.
        /// </summary>
        public int AdjDegree(TVertex v)
        {
            return OutDegree(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return IsOutEdgesEmpty(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return OutEdges(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return OutEdges(u, v);
        }
        #endregion

        #region IDirectedAdjacencyListGraph Members
        /// <summary>
        /// Counts by walking the filtered sequence, so the cost grows with the wrapped graph's
        /// out-degree of v rather than with the result; a rejected vertex gives 0.
        /// </summary>
        public int OutDegree(TVertex v)
        {
            int degree = 0;
            foreach (TEdge ee in OutEdges(v)) degree++;
            return degree;
        }

        public bool IsOutEdgesEmpty(TVertex v)
        {
            // Returns at the first edge that passes, which avoids the full walk that OutDegree
            // makes.
            foreach (TEdge ee in OutEdges(v)) return false;
            return true;
        }

        /// <summary>
        /// Runs lazily: nothing is tested until the caller enumerates, and a vertex that fails
        /// TestVertex yields an empty sequence without querying the wrapped graph.
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            if (TestVertex(v))
            {
                foreach (TEdge ee in VisitedGraph.OutEdges(v))
                {
                    // TestEdge also receives v, the vertex whose edges are being listed.
                    if (TestEdge(ee, v))
                        yield return ee;
                }
            }
        }

        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            // Both endpoints are tested once here, so each edge is then checked with
            // TestEdgePredicate alone rather than TestEdge.
            if (TestVertex(u) && TestVertex(v))
            {
                foreach (TEdge ee in VisitedGraph.OutEdges(u, v))
                {
                    if (TestEdgePredicate(ee))
                        yield return ee;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Adds incoming-edge queries with the same filtering, for wrapped graphs that can list the
    /// edges arriving at a vertex.
    /// </summary>
    public sealed class FilteredBidirectionalGraph<TGraph, TVertex, TEdge> :
      FilteredDirectedGraph<TGraph, TVertex, TEdge>,
      IBidirectionalVertexListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public FilteredBidirectionalGraph(
          TGraph visitedGraph, VertexPredicate<TVertex> vertexPredicate
          ) : this(visitedGraph, vertexPredicate, null) { }

        public FilteredBidirectionalGraph(
          TGraph visitedGraph, EdgePredicate<TVertex, TEdge> edgePredicate
          ) : this(visitedGraph, null, edgePredicate) { }

        public FilteredBidirectionalGraph(
          TGraph visitedGraph,
          VertexPredicate<TVertex> vertexPredicate,
          EdgePredicate<TVertex, TEdge> edgePredicate
          ) : base(visitedGraph, vertexPredicate, edgePredicate)
        {
        }


        #region IBidirectionalGraph Members
        public int Degree(TVertex v)
        {
            // For example, a vertex with 2 accepted outgoing and 3 accepted incoming edges gives
            // 5, and each part is a full enumeration.
            return (OutDegree(v) + InDegree(v));
        }

        public int InDegree(TVertex v)
        {
            int degree = 0;
            foreach (TEdge ee in InEdges(v)) degree++;
            return degree;
        }

        public bool IsInEdgesEmpty(TVertex v)
        {
            foreach (TEdge ee in InEdges(v)) return false;
            return true;
        }

        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            // Works like OutEdges: it is lazy, and it is empty when v fails TestVertex.
            if (TestVertex(v))
            {
                foreach (TEdge ee in VisitedGraph.InEdges(v))
                {
                    if (TestEdge(ee, v))
                        yield return ee;
                }
            }
        }

        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            // As in the outgoing pair query, the endpoints are tested once up front and each edge
            // only by TestEdgePredicate.
            if (TestVertex(u) && TestVertex(v))
            {
                foreach (TEdge ee in VisitedGraph.InEdges(u, v))
                {
                    if (TestEdgePredicate(ee))
                        yield return ee;
                }
            }
        }
        #endregion
    }
}
