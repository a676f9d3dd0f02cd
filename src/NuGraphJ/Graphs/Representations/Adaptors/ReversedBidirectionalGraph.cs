/*
 * Presents a bidirectional graph with every edge turned around, without copying it. Source and
 * Target are swapped, and each in-member forwards to the visited graph's matching out-member, and
 * the reverse. The adjacency members then route through the reversed out-members, so a traversal
 * follows the reversed direction. Vertex members, semantic flags and the total degree pass
 * straight through, because reversal changes none of them.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    public sealed class ReversedBidirectionalGraph<TGraph, TVertex, TEdge>
        : IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Rejects a null graph up front, because every member forwards to it.
        /// </summary>
        public ReversedBidirectionalGraph(TGraph visitedGraph)
        {
            if (visitedGraph == null)
            {
                throw new ArgumentNullException("visitedGraph");
            }
            mVisitedGraph = visitedGraph;
        }

        private readonly TGraph mVisitedGraph;
        public TGraph VisitedGraph
        {
            get
            {
                return mVisitedGraph;
            }
        }

        #region graph semantics properties

        public bool IsDirected
        {
            get
            {
                return mVisitedGraph.IsDirected;
            }
        }

        public bool AllowSelfLoops
        {
            get
            {
                return mVisitedGraph.AllowSelfLoops;
            }
        }

        public bool AllowParallelEdges
        {
            get
            {
                return mVisitedGraph.AllowParallelEdges;
            }
        }

        #endregion

        #region invertable graph members

        /// <summary>
        /// For a visited edge a-&gt;b this view reports Source b and Target a.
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
        /// Works on the edge itself, not on the swapped ends, because the far end from v is the
        /// same whichever way the edge points.
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            return GraphUtilities.Opposite(e, v);
        }

        #endregion

        #region vertex list graph

        public int VertexCount
        {
            get
            {
                return mVisitedGraph.VertexCount;
            }
        }

        public bool IsVerticesEmpty
        {
            get
            {
                return mVisitedGraph.IsVerticesEmpty;
            }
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

        #region edge list graph

        /// <summary>
        /// The edge-list members go to GraphUtilities with the visited graph and a true flag, not
        /// with this view.
        /// </summary>
        public int EdgeCount
        {
            get
            {
                return GraphUtilities.GetEdgeCount<TGraph, TVertex, TEdge>(mVisitedGraph, true);
            }
        }

        public bool IsEdgesEmpty
        {
            get
            {
                return GraphUtilities.GetIsEdgesEmpty<TGraph, TVertex, TEdge>(mVisitedGraph, true);
            }
        }

        public IEnumerable<TEdge> Edges
        {
            get
            {
                return GraphUtilities.GetEdges<TGraph, TVertex, TEdge>(mVisitedGraph, true);
            }
        }

        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<TGraph, TVertex, TEdge>(mVisitedGraph, e, true);
        }

        #endregion

        #region ubiquitous degree

        /// <summary>
        /// Total degree counts in- and out-edges together, so reversing edges leaves it unchanged.
        /// </summary>
        public int Degree(TVertex v)
        {
            return mVisitedGraph.Degree(v);
        }

        #endregion

        #region in degree

        /// <summary>
        /// Forwards u and v to OutEdges in the order they were given. For a visited edge a-&gt;b,
        /// InEdges(a) here contains it.
        /// </summary>
        public int InDegree(TVertex v)
        {
            return mVisitedGraph.OutDegree(v);
        }

        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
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

        #endregion

        #region out degree

        /// <summary>
        /// For a visited edge a-&gt;b, OutDegree(b) here counts it, because it is the visited
        /// graph's in-degree of b.
        /// </summary>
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

        #endregion

        #region adjacency graph

        /// <summary>
        /// Adjacency goes through this class's reversed out-members. As a result, AdjEdges(v)
        /// yields the visited graph's in-edges of v.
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
