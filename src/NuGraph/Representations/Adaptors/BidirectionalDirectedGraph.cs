/*
 * Adds in-edge lookup to a directed graph that only knows its out-edges. The constructor walks
 * every edge once and files it under its target vertex in a dictionary; in-degree and in-edge
 * queries read that dictionary, while everything else is forwarded to the wrapped graph. The index
 * is built only at construction, so in-edge answers reflect the wrapped graph as it was then,
 * while out-edge and vertex answers track it live.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Predicates;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class BidirectionalDirectedGraph<TGraph, TVertex, TEdge>
    : IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>,
    IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
    {
        private readonly TGraph mVisitedGraph;
        /// <summary>
        /// Maps each target vertex to the edges that end at it; a vertex with no incoming edge has
        /// no entry at all, which InDegree and InEdges treat as an empty list.
        /// </summary>
        private readonly Dictionary<TVertex, SKeyedList<TEdge>> mInEdges;

        #region Policy Extension
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        #endregion

        #region Constructors

        public BidirectionalDirectedGraph(TGraph visitedGraph)
        {
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");

            mVisitedGraph = visitedGraph;
            // The wrapped graph's vertex count is only a capacity hint; the dictionary grows past
            // it if needed.
            mInEdges = new Dictionary<TVertex, SKeyedList<TEdge>>(
                   mVisitedGraph.VertexCount);

            // Reads this view's own Edges property, which goes to the wrapped graph, so
            // mVisitedGraph must be assigned before this loop. For edges a→b, a→c and c→b the
            // index ends as b: [a→b, c→b] and c: [a→c].
            foreach (TEdge e in Edges)
            {
                TVertex v = mVisitedGraph.Target(e);

                SKeyedList<TEdge> edges;
                // The first edge into a vertex creates its list; later edges into the same vertex
                // are added to that list.
                if (!mInEdges.TryGetValue(v, out edges))
                {
                    edges = new SKeyedList<TEdge>();
                    mInEdges.Add(v, edges);
                }

                edges.Add(e);
            }
        }
        #endregion

        #region IGraph<TVertex,TEdge> Members

        /// <summary>
        /// Always true, without asking the wrapped graph.
        /// </summary>
        public bool IsDirected
        {
            get { return true; }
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
            return mVisitedGraph.AdjEdges(u, v);
        } 

        #endregion

        #region IDirectedAdjacencyListGraph<TVertex,TEdge> Members

        public int OutDegree(TVertex v)
        {
            return mVisitedGraph.OutDegree(v);
        }

        public bool IsOutEdgesEmpty(TVertex v)
        {
            return mVisitedGraph.IsOutEdgesEmpty(v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            return mVisitedGraph.OutEdges(v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            return mVisitedGraph.OutEdges(u, v);
        } 

        #endregion

        #region IBidirectionalAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Sums the indexed in-degree and the wrapped out-degree; with 2 edges in and 1 out the
        /// result is 3, and a self-loop on v counts once on each side, so twice.
        /// </summary>
        public int Degree(TVertex v)
        {
            return InDegree(v) + mVisitedGraph.OutDegree(v);
        }

        public int InDegree(TVertex v)
        {
            SKeyedList<TEdge> list;
            if (mInEdges.TryGetValue(v, out list))
                return list.Count;
            return 0;
        }

        public bool IsInEdgesEmpty(TVertex v)
        {
            return InDegree(v) == 0;
        }

        /// <summary>
        /// Runs lazily: the dictionary is looked up only when enumeration starts, and a vertex
        /// without an entry yields nothing rather than throwing.
        /// </summary>
        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            SKeyedList<TEdge> list;
            if (mInEdges.TryGetValue(v, out list))
            {
                foreach (TEdge e in list)
                {
                    yield return e;
                }
            }
            yield break;
        }

        /// <summary>
        /// Starts from the edges ending at u and keeps those coming from v, as the
        /// ConnectsEdgePredicate built from v, u and this graph decides.
        /// </summary>
        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            return CollectionUtilities.FindWhere(InEdges(u), new ConnectsEdgePredicate<TVertex, TEdge>(v, u, this));
        }
        #endregion
    }
}
