/*
 * Gives undirected access to a bidirectional graph by joining each vertex's out-edges and
 * in-edges, without copying. IsDirected is always false, but Source and Target still report the
 * visited graph's direction. The adjacency members forward to the U members. UDegree and
 * IsUEdgesEmpty read the visited graph's Degree instead of enumerating. The vertex and edge-list
 * members, and the self-loop and parallel-edge flags, come from the visited graph.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// This graph giving viewing access to undirected features of directed graph 
    /// instances.  UEdges implies that in/out degrees should be viewed undirectionally.  
    /// Support for this is disabled by default because of a side-effect whereby
    /// enumerable collections containing self-loops also produces duplicate self-loops.  
    /// This effect does not cause exceptions, however it can cause issues for algorithms
    /// that don't expect duplicates, and application issues if code is present to
    /// to otherwise ignore double-counting edge weights.  This implementation makes the 
    /// decision that self-loops are not treated specifically (because doing so would
    /// result in translated access semantics being inconsistent, though the visited graph
    /// access semantics wouldn't be impinged upon) and instead yields them duplicated 
    /// to preserve its semantics.
    /// </summary>
    public sealed class UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>
        : IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public UndirectedBidirectionalGraph(TGraph visitedGraph)
        {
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

        /// <summary>
        /// Fixed at false, whatever the visited graph reports, because this view is undirected by
        /// definition.
        /// </summary>
        public bool IsDirected
        {
            get
            {
                return false;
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
        /// Endpoints are not reordered, so undirected callers should use Opposite to find the far
        /// end of an edge from a vertex.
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
        /// The edge-list members go to GraphUtilities with the visited graph and a true flag, so
        /// each edge comes from the visited graph and is not produced twice by UEdges.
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

        #region adjacency graph

        /// <summary>
        /// Adjacency in this undirected view means the joined out-edges and in-edges, so each
        /// adjacency member forwards to its U counterpart.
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
        /// Reads the visited graph's total Degree directly, without enumerating UEdges.
        /// </summary>
        public int UDegree(TVertex v)
        {
            return mVisitedGraph.Degree(v);
        }

        /// <summary>
        /// Answers from the degree alone, so no edge is enumerated.
        /// </summary>
        public bool IsUEdgesEmpty(TVertex v)
        {
            return mVisitedGraph.Degree(v) == 0;
        }

        /// <summary>
        /// Out-edges come first and in-edges second, and both are read lazily from the visited
        /// graph. Take edges v-&gt;w, u-&gt;v and a loop v-&gt;v. The result is v-&gt;w and v-&gt;v
        /// from the out-edges, then u-&gt;v and v-&gt;v from the in-edges, four items in all.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            foreach (TEdge e in mVisitedGraph.OutEdges(v))
            {
                yield return e;
            }
            foreach (TEdge e in mVisitedGraph.InEdges(v))
            {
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
