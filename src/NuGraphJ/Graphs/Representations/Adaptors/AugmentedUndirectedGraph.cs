/*
 * Presents a read-only undirected graph plus a separate, mutable UGraph of additions as one
 * undirected graph. Every query asks each of the visited graph and the augmentation graph that holds
 * the vertex, then adds counts or concatenates sequences; Source and Target go to whichever graph
 * holds the edge.
 * Mutations only ever touch the augmentation graph: adding a visited vertex mirrors it there
 * without counting it, adding an edge first adds both endpoints, and removing a visited vertex or
 * edge throws. mAugmentationVertexCount tracks only new vertices, so totals never count a mirrored
 * vertex twice.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// Represents the adaptor graph that enables the client create an augmentation
    /// of an original graph, and behave as it is a normal mutated graph, while the
    /// original graph is supposed to be immutable.
    /// </summary>
    /// <remarks>
    /// This is indeed a proxy class and all the inner representation data are kept in an
    /// instance of an adjacency list graph an expose an interface binding its methods.
    /// </remarks>
    /// <typeparam name="TGraph">the type of the augmented graph</typeparam>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public sealed class AugmentedUndirectedGraph<TGraph, TVertex, TEdge> :
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Status

        /// <summary>
        /// No method here changes this graph; it only answers queries.
        /// </summary>
        private TGraph mVisitedGraph;
        /// <summary>
        /// Holds every added edge, every new vertex, and any visited vertex that AddVertex or
        /// AddEdge mirrored so that added edges can attach to it.
        /// </summary>
        private UGraph<TVertex, TEdge> mAugmentationGraph;
        /// <summary>
        /// Number of augmentation-graph vertices that the visited graph lacks; mirrored visited
        /// vertices are excluded, which keeps VertexCount free of double counting.
        /// </summary>
        private int mAugmentationVertexCount;

        #endregion

        /// <summary>
        /// Gets the visited graph object.
        /// </summary>
        public TGraph VisitedGraph
        {
            get
            {
                return mVisitedGraph;
            }
        }

        #region Augmentation on vertices

        /// <summary>
        /// Gets the number of augmented vertices.
        /// </summary>
        public int AugmentationVertexCount
        {
            get
            {
                return mAugmentationVertexCount;
            }
        }

        /// <summary>
        /// Gets the collection of the augmented vertex objects.
        /// </summary>
        public IEnumerable<TVertex> AugmentationVertices
        {
            get
            {
                // Mirrored visited vertices also sit in the augmentation graph, so they are
                // filtered out here against the visited graph's contents.
                Predicate<TVertex> pred = delegate(TVertex v) { return !(mVisitedGraph.ContainsVertex(v)); };
                IEnumerable<TVertex> collection = NgCollectionUtilities.FindWhere<TVertex>(mAugmentationGraph.Vertices, pred);
                return collection;
            }
        }

        /// <summary>
        /// Tests whether the given vertex is an augmentation vertex. 
        /// </summary>
        /// <param name="v">The vertex to test</param>
        /// <returns> True if the vertex is augmented, false otherwise.</returns>
        public bool IsAugmentationVertex(TVertex v)
        {
            // Tests only absence from the visited graph, so it also returns true for a vertex in
            // neither graph; pair it with ContainsVertex to test real membership.
            return !mVisitedGraph.ContainsVertex(v);
        }
        #endregion

        #region Augmentation on edges

        /// <summary>
        /// Gets the number of augmented edges.
        /// </summary>
        public int AugmentationEdgeCount
        {
            get
            {
                // Every edge in the augmentation graph is new, because AddEdge refuses edges the
                // visited graph already holds, so this count needs no filtering.
                return mAugmentationGraph.EdgeCount;
            }
        }

        /// <summary>
        /// Gets the collection of the augmented edge objects.
        /// </summary>
        public IEnumerable<TEdge> AugmentationEdges
        {
            get
            {
                return mAugmentationGraph.Edges;
            }
        }

        /// <summary>
        /// Tests whether the given edge is an augmentation edge.
        /// </summary>
        /// <param name="e">The edge to test</param>
        /// <returns> True if the edge is augmented, false otherwise.</returns>
        public bool IsAugmentationEdge(TEdge e)
        {
            return mAugmentationGraph.ContainsEdge(e);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an augmented graph over a given graph.
        /// </summary>
        /// <param name="visitedGraph">the graph to be augmented</param>
        public AugmentedUndirectedGraph(TGraph visitedGraph)
        {
            mVisitedGraph = visitedGraph;
            // Copies the visited graph's self-loop and parallel-edge settings, so added edges obey
            // the same rules as the original ones.
            mAugmentationGraph = new UGraph<TVertex, TEdge>(visitedGraph.AllowSelfLoops, visitedGraph.AllowParallelEdges);
            mAugmentationVertexCount = 0;
        }
        #endregion

        #region IGraph element access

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

        public TVertex Source(TEdge e)
        {
            // An edge held by the augmentation graph is answered there; any other edge, including
            // one in neither graph, goes to the visited graph.
            if (!mAugmentationGraph.ContainsEdge(e))
                return mVisitedGraph.Source(e);
            else
                return mAugmentationGraph.Source(e);
        }

        public TVertex Target(TEdge e)
        {
            if (!mAugmentationGraph.ContainsEdge(e))
                return mVisitedGraph.Target(e);
            else
                return mAugmentationGraph.Target(e);
        }

        public TVertex Opposite(TEdge e, TVertex v)
        {
            // Neither graph is passed, so the answer comes from e and v alone.
            return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
        }

        #endregion

        #region IVertexStatus Members

        /// <summary>
        /// Gets the order of the graph, i.e. the number of vertices.
        /// </summary>
        public int VertexCount
        {
            get
            {
                // Example: a visited graph of 5 vertices, then AddVertex(x) for a new x and
                // AddVertex(a) for a visited a, gives 5 + 1 = 6, since a is mirrored but not
                // counted.
                return mVisitedGraph.VertexCount + mAugmentationVertexCount;
            }
        }

        /// <summary>
        /// Tests if the graph does not have any vertex
        /// </summary>
        public bool IsVerticesEmpty
        {
            get
            {
                return VertexCount == 0;
            }
        }

        #endregion

        #region IVertexList Members

        /// <summary>
        /// Gets the collection of vertices.
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                // True only for vertices the visited graph lacks, which separates new vertices
                // from visited ones mirrored into the augmentation graph.
                Predicate<TVertex> augmentationPredicate = delegate(TVertex v)
                {
                    return IsAugmentationVertex(v);
                };
                IEnumerable<TVertex> concatenation = NgCollectionUtilities.Concatenate<TVertex>(mVisitedGraph.Vertices,
                     mAugmentationGraph.Vertices, augmentationPredicate);
                return concatenation;
            }
        }

        /// <summary>
        /// Tests whether a vertex in the graph.
        /// </summary>
        /// <param name="v">the vertex to test</param>
        public bool ContainsVertex(TVertex v)
        {
            return mVisitedGraph.ContainsVertex(v) || mAugmentationGraph.ContainsVertex(v);
        }
        #endregion

        #region IEdgeStatus Members

        /// <summary>
        /// Gets the size of the graph, i.e. the number of edges.
        /// </summary>
        public int EdgeCount
        {
            get
            {
                // The two edge sets never overlap, since AddEdge rejects visited edges, so a plain
                // sum is exact.
                return mVisitedGraph.EdgeCount + mAugmentationGraph.EdgeCount;
            }
        }

        /// <summary>
        /// Tests if the graph does not have any edge.
        /// </summary>
        public bool IsEdgesEmpty
        {
            get
            {
                return EdgeCount == 0;
            }
        }

        #endregion

        #region IEdgeList Members

        /// <summary>
        /// Gets the collection of edges.
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get
            {
               // Unlike Vertices, no filter is needed here, because the augmentation graph never
               // holds visited edges.
               return  NgCollectionUtilities.Concatenate<TEdge>(mVisitedGraph.Edges, mAugmentationGraph.Edges);
            }
        }

        /// <summary>
        /// Tests whether an edge in the graph.
        /// </summary>
        /// <param name="e">the edge to test</param>
        public bool ContainsEdge(TEdge e)
        {
            return mVisitedGraph.ContainsEdge(e) || mAugmentationGraph.ContainsEdge(e);
        }
        #endregion

        #region IAdjacencyList Members

        /// <summary>
        /// Gets the out degree of a given vertex.
        /// </summary>
        /// <param name="v">the vertex</param>
        /// <returns>The out degree of v.</returns>
        public int AdjDegree(TVertex v)
        {
            // Each graph is asked only when it holds v, since a visited vertex need not be mirrored
            // and a new vertex is not in the visited graph. For a mirrored visited vertex, the
            // second term adds the degree from its added edges; for example, 2 original edges and
            // 1 added edge give 3.
            return (mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.AdjDegree(v) : 0) + (mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.AdjDegree(v) : 0);
        }

        /// <summary>
        /// Tests if a given vertex is isolated, i.e. the out degree is zero.
        /// </summary>
        /// <param name="v">the vertex to check</param>
        /// <returns>True if the out degree of v is zero, false otherwise.</returns>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            // Empty only when both graphs report no adjacent edges for v.
            return (!mVisitedGraph.ContainsVertex(v) || mVisitedGraph.IsAdjEdgesEmpty(v)) && (!mAugmentationGraph.ContainsVertex(v) || mAugmentationGraph.IsAdjEdgesEmpty(v));
        }

        /// <summary>
        /// Gets the adjacency collection of edges connected to a given vertex.
        /// </summary>
        /// <param name="v">the vertex</param>
        /// <returns>A collection of edges connected to v.</returns>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return NgCollectionUtilities.Concatenate<TEdge>(mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.AdjEdges(v) : new TEdge[0], mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.AdjEdges(v) : new TEdge[0]);
        }

        /// <summary>
        /// Gets the collection of edges on the given source vertex and the target vertex.
        /// </summary>
        /// <param name="u">the source vertex</param>
        /// <param name="v">the target vertex</param>
        /// <returns>A collection of edges outgoing on u and incoming on v.</returns>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            // Edges added between two visited vertices come from the augmentation graph, original
            // ones from the visited graph.
            return NgCollectionUtilities.Concatenate<TEdge>(mVisitedGraph.ContainsVertex(u) && mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.AdjEdges(u, v) : new TEdge[0], mAugmentationGraph.ContainsVertex(u) && mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.AdjEdges(u, v) : new TEdge[0]);
        }

        #endregion

        #region IUndirectedAdjacencyList Members

        /// <summary>
        /// Gets the degree of a given vertex.
        /// </summary>
        /// <param name="v">the vertex</param>
        /// <returns>The degree of v.</returns>
        public int UDegree(TVertex v)
        {
            // Combines both graphs the same way as AdjDegree.
            return (mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.UDegree(v) : 0) + (mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.UDegree(v) : 0);
        }

        /// <summary>
        /// Tests if a given vertex is isolated.
        /// </summary>
        /// <param name="v">the vertex to check</param>
        /// <returns>True if the degree of v is zero, false otherwise.</returns>
        public bool IsUEdgesEmpty(TVertex v)
        {
            return (!mVisitedGraph.ContainsVertex(v) || mVisitedGraph.IsUEdgesEmpty(v)) && (!mAugmentationGraph.ContainsVertex(v) || mAugmentationGraph.IsUEdgesEmpty(v));
        }

        /// <summary>
        /// Gets the adjacency collection of edges connected to a given vertex.
        /// </summary>
        /// <param name="v">the vertex</param>
        /// <returns>A collection of edges connected to v.</returns>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            return NgCollectionUtilities.Concatenate<TEdge>(mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.UEdges(v) : new TEdge[0], mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.UEdges(v) : new TEdge[0]);
        }

        /// <summary>
        /// Gets the collection of edges incident to on the given vertices.
        /// </summary>
        /// <param name="u">the source vertex</param>
        /// <param name="v">the target vertex</param>
        /// <returns>A collection of edges incident to u and v.</returns>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return NgCollectionUtilities.Concatenate<TEdge>(mVisitedGraph.ContainsVertex(u) && mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.UEdges(u, v) : new TEdge[0], mAugmentationGraph.ContainsVertex(u) && mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.UEdges(u, v) : new TEdge[0]);
        }
        #endregion

        #region IVertexMutableGraph Members

        public event VertexAction<TVertex> VertexAdded;
        public bool AddVertex(TVertex v)
        {
            // A visited vertex is still placed in the augmentation graph so that added edges can
            // reach it, but the call returns false, raises no event and leaves the count
            // unchanged.
            if (mVisitedGraph.ContainsVertex(v))
            {
                mAugmentationGraph.AddVertex(v);
                return false;
            }
            bool success = mAugmentationGraph.AddVertex(v);
            if (success)
            {
                // Counted and announced only when the augmentation graph reports success; a false
                // result leaves both the count and the event untouched.
                mAugmentationVertexCount++;
                OnVertexAdded(v);
            }
            return success;
        }

        private void OnVertexAdded(TVertex v)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot lead to a call on null; the other On methods do the same.
            VertexAction<TVertex> handler = VertexAdded;
            if (handler != null)
                handler(v);
        }

        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            // Counts only calls that returned true, so visited vertices add nothing even though
            // they are mirrored.
            int addedCount = 0;
            foreach (TVertex v in vertices)
            {
                if (this.AddVertex(v))
                    addedCount++;
            }
            return addedCount;
        }

        public event VertexAction<TVertex> VertexRemoved;
        public bool RemoveVertex(TVertex v)
        {
            // Visited vertices cannot be removed, and the exception comes before the augmentation
            // graph is touched, so a mirrored visited vertex stays mirrored.
            if (mVisitedGraph.ContainsVertex(v))
                throw new InvalidVertexException("Cannot remove non-mutable vertex");
            bool success = mAugmentationGraph.RemoveVertex(v);
            if (success)
            {
                // Keeps mAugmentationVertexCount equal to the number of new vertices still in the
                // augmentation graph.
                mAugmentationVertexCount--;
                OnVertexRemoved(v);
            }
            return success;
        }

        private void OnVertexRemoved(TVertex v)
        {
            VertexAction<TVertex> handler = VertexRemoved;
            if (handler != null)
                handler(v);
        }

        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            int removedCount = 0;
            // An exception from a visited vertex ends the loop, and vertices removed before it
            // stay removed.
            foreach (TVertex v in vertices)
            {
                if (RemoveVertex(v))
                    removedCount++;
            }
            return removedCount;
        }

        #endregion

        #region IEdgeMutableGraph Members

        public event EdgeAction<TVertex, TEdge> EdgeAdded;
        public bool AddEdge(TEdge e)
        {
            // Edges of the visited graph are never duplicated into the augmentation graph, which
            // is what keeps EdgeCount and AugmentationEdgeCount exact.
            if (mVisitedGraph.ContainsEdge(e))
                return false;
            // Endpoints are added before the edge so the augmentation graph has them. Example: for
            // edge (a, x) with a visited and x new, a is mirrored silently, x is counted and
            // raises VertexAdded, then the edge is added and raises EdgeAdded. The endpoints
            // remain even if the augmentation graph then rejects the edge.
            this.AddVertex(e.Vertex1);
            this.AddVertex(e.Vertex2);
            bool success = mAugmentationGraph.AddEdge(e);
            if (success)
                OnEdgeAdded(e);
            return success;
        }

        private void OnEdgeAdded(TEdge e)
        {
            EdgeAction<TVertex, TEdge> handler = EdgeAdded;
            if (handler != null)
                handler(e);
        }

        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int addedCount = 0;
            foreach (TEdge e in edges)
            {
                // Visited edges return false and are left out of the count.
                if (AddEdge(e))
                    addedCount++;
            }
            return addedCount;
        }

        public event EdgeAction<TVertex, TEdge> EdgeRemoved;
        public bool RemoveEdge(TEdge e)
        {
            // Visited edges cannot be removed, and the check runs before the augmentation graph is
            // touched.
            if (mVisitedGraph.ContainsEdge(e))
                throw new InvalidEdgeException("Cannot remove non-mutable edge");
            // This method removes no vertices, so both endpoints and mAugmentationVertexCount are
            // unchanged.
            bool success = mAugmentationGraph.RemoveEdge(e);
            if (success)
                OnEdgeRemoved(e);
            return success;
        }

        private void OnEdgeRemoved(TEdge e)
        {
            EdgeAction<TVertex, TEdge> handler = EdgeRemoved;
            if (handler != null)
                handler(e);
        }

        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int removedCount = 0;
            foreach (TEdge e in edges)
            {
                // As with RemoveVertices, a visited edge throws and stops the loop partway,
                // keeping earlier removals.
                if (RemoveEdge(e))
                    removedCount++;
            }
            return removedCount;
        }
        #endregion
    }
}
