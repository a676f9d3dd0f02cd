/*
 * Presents a bidirectional graph with every edge's direction reversed, without copying it. Source
 * and Target swap, and each in-edge query answers with the wrapped graph's matching out-edge query
 * and the other way round. Vertices, total degree and self-loop or parallel-edge settings pass
 * through unchanged. Adjacency follows the reversed out-edges, so a traversal over this view walks
 * the wrapped graph backwards.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class ReversedBidirectionalGraph
        <TGraph, TVertex, TEdge> :
        IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>,
                       IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Set once in the constructor and never null, because the constructor rejects null.
        /// </summary>
        readonly TGraph mVisitedGraph;

        public ReversedBidirectionalGraph(
            TGraph visitedGraph)
        {
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");

            mVisitedGraph = visitedGraph;
        }

        #region IGraph<TVertex,TEdge> Members

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        public bool IsDirected
        {
            get { return mVisitedGraph.IsDirected; }
        }

        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; ; }
        }
        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; ; }
        }

        /// <summary>
        /// The reversed edge starts where the wrapped edge ends.
        /// </summary>
        public TVertex Source(TEdge e)
        {
            return mVisitedGraph.Target(e);
        }

        public TVertex Target(TEdge e)
        {
            return mVisitedGraph.Source(e);
        }

        /// <summary>
        /// The opposite end of an edge does not depend on its direction, so it is taken from the
        /// edge itself rather than through the swapped Source and Target.
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            return GraphUtilities.Opposite(e, v);
        }

        #endregion

        #region IVertexListGraph<TVertex,TEdge> Members

        public int VertexCount
        {
            get { return mVisitedGraph.VertexCount; }
        }

        public bool IsVerticesEmpty
        {
            get { return mVisitedGraph.IsVerticesEmpty; }
        }

        public IEnumerable<TVertex> Vertices
        {
            get
            {
                return mVisitedGraph.Vertices;
            }
        }

        public bool ContainsVertex(TVertex v)
        {
            return mVisitedGraph.ContainsVertex(v);
        }

        #endregion

        #region IEdgeListGraph<TVertex,TEdge> Members

        public int EdgeCount
        {
            get
            {
                // The wrapped graph itself is passed here, so edges are listed and counted as the
                // wrapped graph stores them, with the same flag used by the undirected adaptor.
                return GraphUtilities.GetEdgeCount<
                    TGraph, TVertex, TEdge>(mVisitedGraph, true);
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return GraphUtilities.GetIsEdgesEmpty<
                    TGraph, TVertex, TEdge>(mVisitedGraph, true);
            }
        }

        public IEnumerable<TEdge> Edges
        {
            get
            {
                return GraphUtilities.GetEdges<
                    TGraph, TVertex, TEdge>(
                    mVisitedGraph, true);
            }
        }

        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<
                TGraph, TVertex, TEdge>(mVisitedGraph, e, true);

        }

        #endregion

        #region IAdjacencyListGraph<TVertex,TEdge> Members

        public int Degree(TVertex v)
        {
            // Total degree counts edges in both directions, so reversing them leaves it unchanged.
            return mVisitedGraph.Degree(v);
        }

        public int InDegree(TVertex v)
        {
            return mVisitedGraph.OutDegree(v);
        }

        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            // Both vertices are passed on in the order given; only the direction of the query is
            // swapped.
            return mVisitedGraph.OutEdges(u, v);
        }

        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            return mVisitedGraph.OutEdges(v);
        }

        public bool IsInEdgesEmpty(TVertex v)
        {
            return mVisitedGraph.IsOutEdgesEmpty(v);
        }

        public bool IsOutEdgesEmpty(TVertex v)
        {
            return mVisitedGraph.IsInEdgesEmpty(v);
        }

        public int OutDegree(TVertex v)
        {
            return mVisitedGraph.InDegree(v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            return mVisitedGraph.InEdges(u, v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            return mVisitedGraph.InEdges(v);
        }

        /// <summary>
        /// Adjacent edges are the reversed out-edges, which are the wrapped graph's in-edges at v.
        /// </summary>
        public int AdjDegree(TVertex v)
        {
            return OutDegree(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return OutEdges(u, v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return OutEdges(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return IsOutEdgesEmpty(v);
        }

        #endregion
    }
}
