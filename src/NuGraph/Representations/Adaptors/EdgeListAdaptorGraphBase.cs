/*
 * Base for views that expose a wrapped graph's vertices, edge list and adjacency without changing
 * them. Graph, vertex and adjacency queries go straight to the wrapped graph. The edge-list
 * members are computed by GraphUtilities from the wrapped graph on each access, since the view
 * keeps no edge data of its own. Derived views add the direction-specific queries on top.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
   public abstract class EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge>
        : IAdjacencyListGraph<TVertex, TEdge>
    where TGraph : IGraph<TVertex, TEdge>,
    IVertexListGraph<TVertex, TEdge>,
    IAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The only state; it is set once by the constructor and never replaced.
        /// </summary>
        private TGraph mVisitedGraph;

        /// <summary>
        /// Rejects a null graph at construction, so no later forwarded call has to check for it.
        /// </summary>
        protected EdgeListAdaptorGraphBase(TGraph visitedGraph)
        {
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");

            mVisitedGraph = visitedGraph;
        }
      
        #region Policy Extension
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }
        #endregion

        #region IGraph<TVertex,TEdge> Members

        /// <summary>
        /// Unlike the bidirectional directed view, direction is taken from the wrapped graph.
        /// </summary>
        public bool IsDirected
        {
            get { return mVisitedGraph.IsDirected; }
        }

        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        public TVertex Source(TEdge e)
        {
            return mVisitedGraph.Source(e);
        }

        public TVertex Target(TEdge e)
        {
            return mVisitedGraph.Target(e);
        }

        /// <summary>
        /// Resolved by GraphUtilities from the edge itself rather than by the wrapped graph's own
        /// Opposite.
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
            get { return mVisitedGraph.Vertices; }
        }

        public bool ContainsVertex(TVertex v)
        {
            return mVisitedGraph.ContainsVertex(v);
        }

        #endregion

        #region IEdgeListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Each read asks GraphUtilities for a fresh count from the wrapped graph, so the cost is
        /// whatever that helper pays every time; nothing is cached here.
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

        /// <summary>
        /// Membership is decided by GraphUtilities against the wrapped graph, passing the same true
        /// flag as the other edge-list members.
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<TGraph, TVertex, TEdge>(mVisitedGraph, e, true);
        }


        #endregion

        #region IAdjacencyListGraph<TVertex,TEdge> Members

        public int AdjDegree(TVertex v)
        {
            return mVisitedGraph.AdjDegree(v);
        }

        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return mVisitedGraph.IsAdjEdgesEmpty(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return mVisitedGraph.AdjEdges(v);
        }

        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return mVisitedGraph.AdjEdges(u,v);
        }

        #endregion
    }
}
