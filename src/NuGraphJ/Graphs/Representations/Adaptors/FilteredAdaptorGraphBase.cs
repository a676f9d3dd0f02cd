/*
 * Holds the shared state for graph views that hide vertices and edges failing given tests: the
 * wrapped graph plus an optional vertex predicate and an optional edge predicate, all fixed at
 * construction. Structural properties and endpoint lookups pass through to the wrapped graph.
 * Vertex listing, counting and membership are computed lazily through the vertex test. Derived
 * classes use the protected test helpers to filter adjacency queries. A null predicate means
 * "accept everything". Predicates run on every query, so a predicate whose answer changes alters
 * the view immediately.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    /// <summary>
    /// A base class for filtered adaptor graphs.
    /// </summary>
    /// <typeparam name="TGraph">Adapted graph type.</typeparam>
    /// <typeparam name="TVertex">The graph vertex type parameter.</typeparam>
    /// <typeparam name="TEdge">The graph edge type parameter.</typeparam>
    public abstract class FilteredAdaptorGraphBase<TGraph, TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Fields

        /// <summary>
        /// Visited graph instance.
        /// </summary>
        TGraph mVisitedGraph;

        /// <summary>
        /// Edge predicate object.
        /// </summary>
        Predicate<TEdge> mEdgePredicate;

        /// <summary>
        /// Vertex predicate object.
        /// </summary>
        Predicate<TVertex> mVertexPredicate;

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="visitedGraph">Underlying adapted graph.</param>
        /// <param name="vertexPredicate">Vertex predicate.</param>
        /// <param name="edgePredicate">Edge predicate.</param>
        protected FilteredAdaptorGraphBase(TGraph visitedGraph, Predicate<TVertex> vertexPredicate, Predicate<TEdge> edgePredicate) {
            // The graph is the one required input. Either predicate may be null, and a null
            // predicate makes the matching test pass every item.
            if (visitedGraph == null) throw new ArgumentNullException("visitedGraph");

            // The fields are assigned once and are never changed afterwards, so a view's filter
            // cannot be swapped after construction.
            mVisitedGraph = visitedGraph;
            mVertexPredicate = vertexPredicate;
            mEdgePredicate = edgePredicate;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The visited graph instance.
        /// </summary>
        public TGraph VisitedGraph {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Gets the edge predicate.
        /// </summary>
        public Predicate<TEdge> EdgePredicate {
            get { return mEdgePredicate; }
        }

        /// <summary>
        /// Gets the vertex predicate object.
        /// </summary>
        public Predicate<TVertex> VertexPredicate {
            get { return mVertexPredicate; }
        }

        #endregion

        #region IGraph Members

        /// <summary>
        /// True if the underlying graph is directed; false if undirected.
        /// </summary>
        public bool IsDirected {
            // Directedness, self-loop and parallel-edge policies describe the wrapped graph.
            // Filtering can hide edges, but it never changes these rules.
            get { return mVisitedGraph.IsDirected; }
        }

        /// <summary>
        /// True if the underlying graph allows self loops;
        /// false otherwise.
        /// </summary>
        public bool AllowSelfLoops {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        /// <summary>
        /// True if the underlying graph allows parallel edges;
        /// false otherwise.
        /// </summary>
        public bool AllowParallelEdges {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        /// <summary>
        /// Gets the source vertex of a given edge.
        /// </summary>
        /// <param name="e">An edge in graph.</param>
        /// <returns>Source vertex of the edge.</returns>
        public TVertex Source(TEdge e) {
            // Endpoints are taken from the wrapped graph without testing the predicates, so an
            // edge hidden by the filter still reports its source.
            return mVisitedGraph.Source(e);
        }

        /// <summary>
        /// Gets the target vertex of a given edge.
        /// </summary>
        /// <param name="e">An edge in graph.</param>
        /// <returns>Targer (destination) vertex of the edge.</returns>
        public TVertex Target(TEdge e) {
            return mVisitedGraph.Target(e);
        }

        /// <summary>
        /// Gets the opposite vertex of a given edge.
        /// </summary>
        /// <param name="e">An edge in graph.</param>
        /// <param name="v">A vertex in the edge.</param>
        /// <returns>The opposite vertex of the two vertices at the edge's end points.</returns>
        public TVertex Opposite(TEdge e, TVertex v) {
            // This uses the shared GraphUtilities helper on the edge itself rather than the
            // wrapped graph's Opposite, which TestEdge(e, v) calls.
            return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
        }

        #endregion

        #region IVertexListGraph Members

        /// <summary>
        /// Gets the number of vertices that the filtered graph contains.
        /// </summary>
        public int VertexCount {
            // The count is found by walking the filtered sequence, so it costs one predicate call
            // per vertex of the wrapped graph. For example, 10 vertices with 3 rejected gives 7.
            get {
                int count = 0;
                foreach (TVertex v in Vertices)
                    ++count;
                return count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the graph is vertices empty.
        /// </summary>
        public bool IsVerticesEmpty {
            // This stops at the first vertex that passes. It can still test every wrapped vertex
            // when all of them fail.
            get {
                foreach (TVertex v in Vertices)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Enumerates through all vertices in the graph.
        /// </summary>
        public IEnumerable<TVertex> Vertices {
            // Vertices are yielded lazily in the wrapped graph's order, and the predicate runs
            // during enumeration, not when the property is read.
            get {
                foreach (TVertex vertex in mVisitedGraph.Vertices)
                    if (TestVertex(vertex))
                        yield return vertex;
            }
        }

        /// <summary>
        /// Determines whether the filtered graph contains the given vertex.
        /// </summary>
        /// <param name="v">The vertex in the underlying graph.</param>
        /// <returns><see langword="true"/> if the vertex is accessible through the filtered graph;
        /// <see langword="false"/> otherwise.</returns>
        public bool ContainsVertex(TVertex v) {
            // Membership in the wrapped graph is checked first, so the predicate is never called
            // for a vertex the wrapped graph lacks.
            if(!mVisitedGraph.ContainsVertex(v))
                return false;
            return TestVertex(v);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Tests a vertex against the filter predicate.
        /// </summary>
        /// <param name="v">Vertex object.</param>
        /// <returns>Test result.</returns>
        protected bool TestVertex(TVertex v) {
            // A missing vertex predicate keeps every vertex, and the same rule governs the
            // endpoint checks in both TestEdge overloads.
            if (mVertexPredicate == null)
                return true;
            return mVertexPredicate(v);
        }

        /// <summary>
        /// Tests an edge against the filter predicate.
        /// </summary>
        /// <param name="e">Test edge.</param>
        /// <returns>Test result.</returns>
        protected bool TestEdge(TEdge e) {
            // An edge is visible only if both of its ends are visible. For example, with C
            // rejected, an edge A–C fails here before the edge predicate is consulted.
            if (mVertexPredicate != null) {
                TVertex v = e.Vertex1;
                if (!mVertexPredicate(v))
                    return false;

                TVertex u = e.Vertex2;
                if (!mVertexPredicate(u))
                    return false;
            }

            // The edge predicate runs last, so it only sees edges whose endpoints already pass the
            // vertex test.
            if (mEdgePredicate == null)
                return true;
            return mEdgePredicate(e);
        }

        /// <summary>
        /// Tests an edge adjacent to a given vertex against the filter predicate.
        /// </summary>
        /// <param name="e">Edge object.</param>
        /// <param name="v">Source vertex.</param>
        /// <returns>Test result.</returns>
        protected bool TestEdge(TEdge e, TVertex v) {
            // Only the far end is tested. Callers must have already tested v, as OutEdges and
            // InEdges do before they enumerate. Without that test, an edge from a hidden vertex
            // could pass.
            if (mVertexPredicate != null) {
                // The opposite end is found through the wrapped graph, so for an out-edge this is
                // its target and for an in-edge its source.
                TVertex target = mVisitedGraph.Opposite(e, v);
                if (!mVertexPredicate(target))
                    return false;
            }

            if (mEdgePredicate == null)
                return true;
            return mEdgePredicate(e);
        }

        /// <summary>
        /// Tests an edge against the filter predicate.
        /// </summary>
        /// <param name="e">Test edge.</param>
        /// <returns>Test result.</returns>
        protected bool TestEdgePredicate(TEdge e) {
            // This skips the vertex test entirely. It suits callers that have already tested both
            // endpoints, such as the two-vertex OutEdges and InEdges.
            if (mEdgePredicate == null)
                return true;
            return mEdgePredicate(e);
        }


        #endregion
    }
}
