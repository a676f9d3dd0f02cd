/*
 * Presents an undirected graph as the union of a fixed visited graph and a separate, mutable
 * augmentation graph of extra vertices and edges. Reads combine both sides: counts add up, and
 * enumerations concatenate the visited collection with the augmentation one. Writes only ever
 * touch the augmentation graph. Adding something already in the visited graph returns false and
 * changes nothing, and removing it throws. The augmentation graph takes the visited graph's
 * self-loop and parallel-edge settings.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    /// <summary>
    /// A data structure that provides an adaptation of an undirected graph by augmenting it with
    /// new edges and vertices to form an new undirected graph.
    /// The new edges contributed can refer to vertices that are not in the visited graph.
    /// In fact, new edges are composed entirely of new-contributed vertices.
    /// </summary>
    /// <typeparam name="TGraph">The type of the visited graph.</typeparam>
    /// <typeparam name="TVertex">The vertex type in the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type in the graph.</typeparam>
    public sealed class AugmentedUndirectedGraph<TGraph, TVertex, TEdge>
        : IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>,
            IEdgeListGraph<TVertex, TEdge>,
            IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// This class only reads the visited graph and never modifies it.
        /// </summary>
        TGraph mVisitedGraph;
        /// <summary>
        /// Holds every added edge plus both of its end vertices, including end vertices that also
        /// belong to the visited graph.
        /// </summary>
        UGraph<TVertex, TEdge> mAugmentationGraph;

        /// <summary>
        /// Counts augmentation-graph vertices that are not in the visited graph. AddVertex and
        /// RemoveVertex keep it in step, and VertexCount uses it instead of the augmentation
        /// graph's own count. Example: with visited {a, b, c} and an added edge (c, d), the
        /// augmentation graph holds c and d, but this count is 1.
        /// </summary>
        int mAugmentationVertexCount;

        /// <summary>
        /// The visited graph.
        /// </summary>
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        #region Augmentation Vertices

        /// <summary>
        /// Gets the number of vertices contained in the augmentation graph.
        /// </summary>
        public int AugmentationVertexCount
        {
            get { return mAugmentationVertexCount; }
        }

        /// <summary>
        /// Gets a collection of vertices that are contained in the augmentation graph.
        /// </summary>
        public IEnumerable<TVertex> AugmentationVertices
        {
            get
            {
                // Drops visited-graph vertices that were stored in the augmentation graph only to
                // anchor edges, so the result agrees with AugmentationVertexCount.
                return mAugmentationGraph.Vertices.FindWhere(
                    delegate(TVertex v)
                    {
                        return !mVisitedGraph.ContainsVertex(v);
                    }
                    );
            }
        }

        /// <summary>
        /// Determines whether or not a given vertex is in the augmentation graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public bool IsAugmentationVertex(TVertex v)
        {
            // Decided only by absence from the visited graph, so it also returns true for a vertex
            // that is in neither graph.
            return !mVisitedGraph.ContainsVertex(v);
        }

        #endregion

        #region Augmentation Edges

        /// <summary>
        /// Gets the number of edges contained in the augmentation graph.
        /// </summary>
        public int AugmentationEdgeCount
        {
            // No edge here is also in the visited graph, because AddEdge refuses visited edges.
            // That is why this count needs no filtering, unlike the vertex count.
            get { return mAugmentationGraph.EdgeCount; }
        }

        /// <summary>
        /// Gets a collection of edges that are contained in the augmentation graph.
        /// </summary>
        public IEnumerable<TEdge> AugmentationEdges
        {
            get { return mAugmentationGraph.Edges; }
        }

        /// <summary>
        /// Determines whether or not a given edge is in the augmentation graph.
        /// </summary>
        /// <param name="e">An edge.</param>
        public bool IsAugmentationEdge(TEdge e)
        {
            return mAugmentationGraph.ContainsEdge(e);
        }

        #endregion

        /// <summary>
        /// Creates an <see cref="AugmentedUndirectedGraph"/> on the given <paramref name="visitedGraph"/>.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        public AugmentedUndirectedGraph(TGraph visitedGraph)
            : this(visitedGraph, null, null)
        {
        }

        /// <summary>
        /// Creates an <see cref="AugmentedUndirectedGraph"/> with the given vertices added to the
        /// visited graph.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        /// <param name="augmentationVertices">A collection of vertices.</param>
        public AugmentedUndirectedGraph(TGraph visitedGraph, IEnumerable<TVertex> augmentationVertices)
            : this(visitedGraph, augmentationVertices, null)
        {
        }

        /// <summary>
        /// Creates an <see cref="AugmentedUndirectedGraph"/> with the given edges added to the visited
        /// graph.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        /// <param name="augmentationEdges">A collection of edges.</param>
        public AugmentedUndirectedGraph(TGraph visitedGraph, IEnumerable<TEdge> augmentationEdges)
            : this(visitedGraph, null, augmentationEdges)
        {
        }

        /// <summary>
        /// Creates an <see cref="AugmentedUndirectedGraph"/> with the given edge <paramref name="augmentationEdge"/>
        /// added to the visited graph.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        /// <param name="augmentationEdge">An edge.</param>
        public AugmentedUndirectedGraph(TGraph visitedGraph, TEdge augmentationEdge)
            : this(visitedGraph, null, null)
        {
            // The edge is added after the main constructor has set up the empty augmentation
            // graph, so AddEdge applies its usual checks. No handler can be attached yet, so no
            // one receives the EdgeAdded notification.
            AddEdge(augmentationEdge);
        }

        /// <summary>
        /// Creates an <see cref="AugmentedUndirectedGraph"/> with the given vertices and edges added to the visited
        /// graph.
        /// </summary>
        /// <param name="visitedGraph">A directed graph.</param>
        /// <param name="augmentationVertices">A collection of vertices.</param>
        /// <param name="augmentationEdges">A collection of edges.</param>
        /// <remarks>
        /// Both edges and vertices may be null. If either is null, then the empty
        /// collection will be used instead.
        /// </remarks>
        public AugmentedUndirectedGraph(TGraph visitedGraph, IEnumerable<TVertex> augmentationVertices,
            IEnumerable<TEdge> augmentationEdges)
        {
            mVisitedGraph = visitedGraph;
            // Copies the visited graph's flags, so augmentation edges are held to the same
            // self-loop and parallel-edge settings inside the augmentation graph.
            mAugmentationGraph = new UGraph<TVertex, TEdge>(visitedGraph.AllowSelfLoops, visitedGraph.AllowParallelEdges);

            mAugmentationVertexCount = 0;

            // Vertices go in before edges. AddEdge also adds any missing end vertices, so edge
            // endpoints need not be listed in augmentationVertices.
            if (augmentationVertices != null)
            {
                AddVertices(augmentationVertices);
            }
            if (augmentationEdges != null)
            {
                AddEdges(augmentationEdges);
            }
        }

        #region IGraph<V,E> Members

        /// <summary>
        /// Indicates whether or not the visited graph is a directed graph.
        /// </summary>
        public bool IsDirected
        {
            get { return mVisitedGraph.IsDirected; }
        }

        /// <summary>
        /// Determines whether or not the visited graph allows edges with the same source vertex and
        /// target vertex.
        /// </summary>
        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        /// <summary>
        /// Determines whether or not the visited graph allows multiple adjacent edges between any
        /// ordered pair of vertices.
        /// </summary>
        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        /// <summary>
        /// Returns the source vertex of the edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns>The source vertex of <paramref name="e"/> in the visited graph.</returns>
        public TVertex Source(TEdge e)
        {
            // An edge found in the augmentation graph is answered there; any other edge is passed
            // to the visited graph.
            if (!mAugmentationGraph.ContainsEdge(e))
                return mVisitedGraph.Source(e);

            return mAugmentationGraph.Source(e);
        }

        /// <summary>
        /// Returns the target vertex of the edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns>The target vertex of <paramref name="e"/> in the visited graph.</returns>
        public TVertex Target(TEdge e)
        {
            // Uses the same routing as Source.
            if (!mAugmentationGraph.ContainsEdge(e))
                return mVisitedGraph.Target(e);

            return mAugmentationGraph.Target(e);
        }

        /// <summary>
        /// Returns the vertex opposite the vertex <paramref name="v"/> on the given edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <param name="v">A vertex.</param>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            // Works from the edge's own end vertices, so the answer is the same whichever side of
            // the union holds the edge.
            return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
        }

        #endregion

        #region IVertexListGraph<V,E> Members

        /// <summary>
        /// Gets the vertex count of the union of the visited graph and the augmentation graph.
        /// </summary>
        public int VertexCount
        {
            // Example: 3 visited vertices plus an added edge (c, d), where c is visited, gives 3 +
            // 1 = 4, not 3 + 2.
            get { return mVisitedGraph.VertexCount + mAugmentationVertexCount; }
        }

        /// <summary>
        /// Determines whether or not the union of the visited graph and the augmentation graph is 
        /// empty.
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { return VertexCount == 0; }
        }

        /// <summary>
        /// Returns a collection of vertices in union of the visited graph and the augmentation graph.
        /// </summary>
        /// <remarks>
        /// This property is O(1). No new object will be created.
        /// </remarks>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                // The filter drops augmentation-graph vertices that also live in the visited
                // graph. Each vertex is yielded once, with visited ones first.
                return mVisitedGraph.Vertices.Concatenate(mAugmentationGraph.Vertices,
                    delegate(TVertex v)
                    {
                        return IsAugmentationVertex(v);
                    }
                    );
            }
        }

        /// <summary>
        /// Determines whether or not a vertex <paramref name="v"/> is in the union of the
        /// visited graph and the augmentation graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public bool ContainsVertex(TVertex v)
        {
            return mVisitedGraph.ContainsVertex(v) || mAugmentationGraph.ContainsVertex(v);
        }

        #endregion

        #region IEdgeList<V,E> Members

        /// <summary>
        /// Gets the edge count of the union of the visited graph and the augmentation graph.
        /// </summary>
        public int EdgeCount
        {
            get
            {
                // A plain sum is exact because the two edge sets never overlap: AddEdge refuses
                // edges already in the visited graph.
                return mVisitedGraph.EdgeCount + mAugmentationGraph.EdgeCount;
            }
        }

        /// <summary>
        /// Determines whether or not the union of the visited graph and the augmentation graph is 
        /// empty.
        /// </summary>
        public bool IsEdgesEmpty
        {
            get
            {
                return EdgeCount == 0;
            }
        }

        /// <summary>
        /// Returns a collection of edges in union of the visited graph and the augmentation graph.
        /// </summary>
        /// <remarks>
        /// This property is O(1). No new object will be created.
        /// </remarks>
        public IEnumerable<TEdge> Edges
        {
            get
            {
                // No filter is needed here, for the same reason as in EdgeCount.
                return mVisitedGraph.Edges.Concatenate(mAugmentationGraph.Edges);
            }
        }

        /// <summary>
        /// Determines whether or not an edge <paramref name="e"/> is in the union of the
        /// visited graph and the augmentation graph.
        /// </summary>
        /// <param name="e">An edge.</param>
        public bool ContainsEdge(TEdge e)
        {
            return mVisitedGraph.ContainsEdge(e) || mAugmentationGraph.ContainsEdge(e);
        }

        #endregion

        #region IUndirectedAdjacencyList<V,E> Members

        /// <summary>
        /// Returns the number of edges adjacent to the given vertex in the union of the visited graph
        /// and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex in the given graph.</param>
        public int AdjDegree(TVertex v)
        {
            // A visited vertex can have edges on both sides. For example, c with two visited edges
            // and the added edge (c, d) has degree 2 + 1 = 3. A side that lacks v adds nothing.
            return (mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.AdjDegree(v) : 0)
                + (mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.AdjDegree(v) : 0);
        }

        /// <summary>
        /// Returns <see langword="true"/> if the vertex <paramref name="v"/> has no adjacent edges
        /// in union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex in the given graph.</param>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            // Reports empty only when neither side has an edge adjacent to v.
            return AdjDegree(v) == 0;
        }

        /// <summary>
        /// Returns a collection of edges adjacent to the vertex <paramref name="v"/> in the
        /// union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        /// <remarks>
        /// This operation is <i>expected</i> to be O(1). No object will be created.
        /// </remarks>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return UEdges(v);
        }

        /// <summary>
        /// Returns a collection of edges adjacent to the vertices <paramref name="u"/> and <paramref name="v"/> in the
        /// union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="u">A vertex.</param>
        /// <param name="v">Another vertex.</param> 
        /// <remarks>
        /// This operation is <i>expected</i> to be O(1). No object will be created.
        /// </remarks>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            // Edges between u and v may come from both sides, for example a visited edge and an
            // added parallel one.
            return UEdges(u, v);
        }

        #endregion

        #region IUndirectedIncidenceGraph<V,E> Members

        /// <summary>
        /// Returns the number of undirected edges incident to the vertex <paramref name="v"/> in the
        /// union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public int UDegree(TVertex v)
        {
            // Sums both sides in the same way as AdjDegree, for the undirected incidence view.
            return (mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.UDegree(v) : 0)
                + (mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.UDegree(v) : 0);
        }

        /// <summary>
        /// Determines whether or not the vertex <paramref name="v"/> has no undirected edges
        /// incident in the union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public bool IsUEdgesEmpty(TVertex v)
        {
            return UDegree(v) == 0;
        }

        /// <summary>
        /// Returns a collection of undirected edges incident to the vertex <paramref name="v"/> in the
        /// union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="v">A vertex in the given graph.</param>
        /// <remarks>
        /// This operation is <i>expected</i> to be O(1). No new object will be created.
        /// </remarks>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            return (mVisitedGraph.ContainsVertex(v) ? mVisitedGraph.UEdges(v) : new TEdge[0])
                .Concatenate(mAugmentationGraph.ContainsVertex(v) ? mAugmentationGraph.UEdges(v) : new TEdge[0]);
        }

        /// <summary>
        /// Returns a collection of undirected edges incident to the vertices <paramref name="u"/> and <paramref name="v"/> in the
        /// union of the visited graph and the augmented graph.
        /// </summary>
        /// <param name="u">A vertex.</param>
        /// <param name="v">Another vertex.</param> 
        /// <remarks>
        /// This operation is <i>expected</i> to be O(1). No new object will be created.
        /// </remarks>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return (mVisitedGraph.ContainsVertex(u) ? mVisitedGraph.UEdges(u, v) : new TEdge[0])
                .Concatenate(mAugmentationGraph.ContainsVertex(u) ? mAugmentationGraph.UEdges(u, v) : new TEdge[0]);
        }

        #endregion

        #region IVertexInsertableGraph<V,E> Members
        ///<summary>
        ///Raised when a vertex is added to this graph.
        ///</summary>
        public event VertexAction<TVertex> VertexAdded;

        /// <summary>
        /// Adds the given <paramref name="v"/>.
        /// </summary>
        /// <param name="v">A vertex.</param>
        /// <returns><see langword="true"/> if the vertex was successfully added; otherwise <see langword="false"/>.</returns>
        /// <remarks>
        /// Adding a vertex that is already in the visited graph will have no effect, and this operation
        /// will always return <see langword="false"/>.
        /// </remarks>
        public bool AddVertex(TVertex v)
        {
            // A visited vertex is still put into the augmentation graph so that added edges can
            // attach to it there. It is neither counted nor announced, and the call reports false
            // whether or not it was already stored.
            if (mVisitedGraph.ContainsVertex(v))
            {
                mAugmentationGraph.AddVertex(v);
                return false;
            }

            bool rv = mAugmentationGraph.AddVertex(v);
            // Only a vertex that is new to the augmentation graph raises the count and fires
            // VertexAdded. A repeated add returns false and changes nothing.
            if (rv)
            {
                mAugmentationVertexCount++;
                if (VertexAdded != null)
                {
                    VertexAdded(v);
                }
            }
            return rv;
        }

        /// <summary>
        /// Adds the given collection of <paramref name="vertices"/>.
        /// </summary>
        /// <param name="vertices">A collection of vertices.</param>
        /// <returns>The number of vertices that were successfully added.</returns>
        /// <remarks>
        /// This operation is roughly O(x * addVertex()), where x = count(<paramref name="vertices"/>).
        /// </remarks>
        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            int rv = 0;
            // Each vertex goes through AddVertex, so duplicates and visited vertices are not
            // counted. For example, [a, x, x] over visited {a} returns 1.
            foreach (TVertex v in vertices)
            {
                if (AddVertex(v))
                {
                    ++rv;
                }
            }
            return rv;
        }

        #endregion

        #region IVertexRemovableGraph<V,E> Members
        ///<summary>
        ///Raised when a vertex is removed from this graph.
        ///</summary>
        public event VertexAction<TVertex> VertexRemoved;

        /// <summary>
        /// Removes the given <paramref name="v"/>.
        /// </summary>
        /// <param name="v">A vertex.</param>
        /// <returns><see langword="true"/> if the vertex was successfully removed; otherwise <see langword="false"/>.</returns>
        /// <exception cref="InvalidVertexException">Cannot remove a vertex in the visited graph.</exception>
        public bool RemoveVertex(TVertex v)
        {
            // Checked first, so a visited vertex stored in the augmentation graph as an edge
            // anchor is never removed from it.
            if (mVisitedGraph.ContainsVertex(v))
            {
                throw new InvalidVertexException("Cannot remove non-mutable vertex");
            }

            bool rv = mAugmentationGraph.RemoveVertex(v);
            if (rv)
            {
                // Only reached for vertices absent from the visited graph, which matches what
                // AddVertex counted.
                mAugmentationVertexCount--;
                if (VertexRemoved != null)
                {
                    VertexRemoved(v);
                }
            }
            return rv;
        }

        /// <summary>
        /// Removes the list of vertices <paramref name="vertices"/>.
        /// </summary>
        /// <param name="vertices">An ordered list of vertices.</param>
        /// <returns>The number of vertices that were successfully removed.</returns>
        /// <remarks>
        /// This operation is roughly O(x * removeVertex()), where x = count(<paramref name="vertices"/>).
        /// </remarks>
        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            int rv = 0;
            // If RemoveVertex throws on a visited vertex, the loop stops there, and removals made
            // before it stay in effect.
            foreach (TVertex v in vertices)
            {
                if (RemoveVertex(v))
                {
                    ++rv;
                }
            }
            return rv;
        }

        #endregion

        #region IEdgeInsertableGraph<V,E> Members
        ///<summary>
        ///Raised when an edge is added to this graph.
        ///</summary>
        public event EdgeAction<TVertex, TEdge> EdgeAdded;

        /// <summary>
        /// Adds the edge <paramref name="e"/> independent of whether or not the
        /// source and target vertices are in the visited graph.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns>Returns <see langword="true"/> if the edge was successfully added; otherwise <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="e"/> is null.</exception>
        /// <remarks>
        /// Adding an edge that is already in the visited graph will have no effect, and this operation
        /// will always return <see langword="false"/>.
        /// </remarks>
        public bool AddEdge(TEdge e)
        {
            // An edge already in the visited graph is left alone, and nothing is added, not even
            // its end vertices.
            if (mVisitedGraph.ContainsEdge(e))
            {
                return false;
            }

            // End vertices go in first so the augmentation graph holds both ends before the edge.
            // Visited ends are stored but not counted. New ends raise AugmentationVertexCount and
            // fire VertexAdded before EdgeAdded is fired.
            AddVertex(e.Vertex1);
            AddVertex(e.Vertex2);

            // If the augmentation graph does not add the edge and returns false, the end vertices
            // added above remain in place.
            bool rv = mAugmentationGraph.AddEdge(e);
            if (rv)
            {
                if (EdgeAdded != null)
                {
                    EdgeAdded(e);
                }
            }
            return rv;
        }

        /// <summary>
        /// Adds a list of edges <paramref name="edges"/> independent of whether or not the
        /// source and target vertices of each edge are in the visited graph.
        /// </summary>
        /// <param name="edges">A list of edges.</param>
        /// <returns>The number of edges that were successfully added.</returns>
        /// <exception cref="ArgumentNullException">An element in <paramref name="edges"/> is null.</exception>
        /// <remarks>
        /// This operation is roughly O(x * addEdge()), where x = count(<paramref name="edges"/>).
        /// </remarks>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            int rv = 0;
            // Counts the same way as AddVertices: only edges actually stored are counted.
            foreach (TEdge e in edges)
            {
                if (AddEdge(e))
                {
                    ++rv;
                }
            }
            return rv;
        }

        #endregion

        #region IEdgeRemovableGraph<V,E> Members
        ///<summary>
        ///Raised when an edge is removed from this graph.
        ///</summary>
        public event EdgeAction<TVertex, TEdge> EdgeRemoved;

        /// <summary>
        /// Removes the given edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns><see langword="true"/> if the edge was successfully removed; otherwise <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="e"/> is null.</exception>
        /// <exception cref="InvalidEdgeException">Cannot remove an edge in the visited graph.</exception>
        public bool RemoveEdge(TEdge e)
        {
            // Edges of the visited graph are fixed, so a request to remove one throws rather than
            // returning false.
            if (mVisitedGraph.ContainsEdge(e))
            {
                throw new InvalidEdgeException("Cannot remove non-mutable edge");
            }

            // Only the edge is removed. Its end vertices stay in the augmentation graph and in
            // AugmentationVertexCount.
            bool rv = mAugmentationGraph.RemoveEdge(e);
            if (rv)
            {
                if (EdgeRemoved != null)
                {
                    EdgeRemoved(e);
                }
            }
            return rv;
        }

        /// <summary>
        /// Removes the list of edges <paramref name="edges"/>.
        /// </summary>
        /// <param name="edges">A list of edges.</param>
        /// <returns>The number of edges that were successfully removed.</returns>
        /// <exception cref="ArgumentNullException">An element in <paramref name="edges"/> is null.</exception>
        /// <remarks>
        /// This operation is roughly O(x * removeEdge()), where x = count(<paramref name="edges"/>).
        /// </remarks>
        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            int rv = 0;
            // As with RemoveVertices, a visited edge throws and ends the loop part-way.
            foreach (TEdge e in edges)
            {
                if (RemoveEdge(e))
                {
                    ++rv;
                }
            }
            return rv;
        }

        #endregion
    }
}
