/*
 * Presents a bidirectional graph as undirected by merging each vertex's out-edges and in-edges,
 * without copying anything. Edges keep their stored Source and Target, but IsDirected always
 * reports false. Degree and emptiness come from the wrapped graph's total degree. The edge list is
 * obtained from the wrapped graph through GraphUtilities, and the adjacency members forward to the
 * undirected ones.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class UndirectedBidirectionalGraph
        <TGraph, TVertex, TEdge> :
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>,
                       IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The wrapped graph, whose out-edge and in-edge lists together give the undirected
        /// incident edges.
        /// </summary>
        readonly TGraph mVisitedGraph;

        public UndirectedBidirectionalGraph(
            TGraph visitedGraph)
        {
            mVisitedGraph = visitedGraph;
        }

        #region IGraph<TVertex,TEdge> Members

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Fixed at false, whatever the wrapped graph reports, because this view ignores direction.
        /// </summary>
        public bool IsDirected
        {
            get { return false; }
        }

        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        /// <summary>
        /// The stored direction is kept, so callers that need the other end of an edge should use
        /// Opposite instead.
        /// </summary>
        public TVertex Source(TEdge e)
        {
            return mVisitedGraph.Source(e);
        }

        public TVertex Target(TEdge e)
        {
            return mVisitedGraph.Target(e);
        }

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

        public int UDegree(TVertex v)
        {
            // The wrapped graph's total degree already counts both in-edges and out-edges, so it
            // matches the merged edge list in UEdges.
            return mVisitedGraph.Degree(v);
        }

        public bool IsUEdgesEmpty(TVertex v)
        {
            // Uses the degree instead of enumerating the edges, so it is true exactly when v has
            // no in-edges or out-edges.
            return mVisitedGraph.Degree(v) == 0;
        }

        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            // Every out-edge is yielded first, including any self-loops.
            foreach (TEdge e in mVisitedGraph.OutEdges(v))
                yield return e;
            foreach (TEdge e in mVisitedGraph.InEdges(v))
            {
                // A self-loop at v also turns up among its in-edges, so it is skipped here and
                // yielded only once.
                if (!GraphUtilities.IsSelfLoop<TVertex, TEdge>(e))
                    yield return e;
            }
        }

        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
