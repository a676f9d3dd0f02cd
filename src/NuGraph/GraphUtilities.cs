using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using System.Collections;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph {
    /// <summary>
    /// Utility methods that operate on graphs and do not depend on a particular representation
    /// </summary>
    public static class GraphUtilities
    {

        /// <summary>
        /// Returns the endpoint of <paramref name="e"/> that is not <paramref name="v"/>. For a
        /// self-loop this is v itself. Also callable as an extension method on the edge.
        /// </summary>
        public static TVertex Opposite<TVertex, TEdge>(this TEdge e, TVertex v) where TEdge : IEdge<TVertex> {
            return e.Vertex1.Equals(v) ? e.Vertex2 : e.Vertex1;
        }

        /// <summary>
        /// This tests the same condition as IsSelfLoop. Vertex1 must not be null, because Equals is
        /// called on it.
        /// </summary>
        public static bool IsSelfEdge<TVertex, TEdge>(TEdge e) where TEdge : IEdge<TVertex> {
            return e.Vertex1.Equals(e.Vertex2);
        }

        /// <summary>
        /// Determines if an edge is a self loop.
        /// </summary>
        /// <param name="e">An edge of the graph.</param>
        /// <returns>True if the edge is a self loop, false otherwise.</returns>
        public static bool IsSelfLoop<TVertex, TEdge>(TEdge e) where TEdge : IEdge<TVertex> {
            return e.Vertex1.Equals(e.Vertex2);
        }

        /// <summary>
        /// Gets the first vertex from the graph
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>The first vertex</returns>
        public static TVertex FirstVertex<TVertex, TEdge>(IVertexListGraph<TVertex, TEdge> g) where TEdge : IEdge<TVertex>
        {
            // This returns whatever the vertex enumeration yields first. There is no fixed
            // ordering, just enumeration order.
            foreach (TVertex v in g.Vertices)
                return v;

            // An empty graph gives default(TVertex), which is null for reference types. For a
            // value type it is indistinguishable from a real vertex holding the default value.
            return default(TVertex);
        }

        /// <summary>
        /// Gets the first edge from the graph
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>The first edge or null if none found</returns>
        public static TEdge FirstEdge<TVertex, TEdge>(IEdgeListGraph<TVertex, TEdge> g) where TEdge : IEdge<TVertex>
        {
            foreach (TEdge e in g.Edges)
                return e;

            // An empty graph gives default(TEdge). Callers must check for it before reading
            // Vertex1 or Vertex2.
            return default(TEdge);
        }

        /// <summary>
        /// Adds the vertices and edges to an edge mutable graph if they're not already in the graph
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="e">The edge</param>
        /// <returns>True if the edge was added as a result, false if not</returns>
        public static bool AddVerticesAndEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e)
            where TEdge : IEdge<TVertex>
            where TGraph : IMutableVertexListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
        {
            // Both endpoints are added first, so AddEdge never sees a vertex the graph lacks. The
            // result reflects only whether the edge itself was added.
            if (!g.ContainsVertex(e.Vertex1))
                g.AddVertex(e.Vertex1);

            if (!g.ContainsVertex(e.Vertex2))
                g.AddVertex(e.Vertex2);

            return g.AddEdge(e);
        }

        /// <summary>
        /// Adds the vertices and edges to a mutable directed graph if they're not already in the graph
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="e">The edge</param>
        /// <returns>True if the edge was added as a result, false if not</returns>
        public static bool AddVerticesAndEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e, bool reversed)
            where TEdge : IEdge<TVertex>
            where TGraph : IMutableVertexListGraph<TVertex, TEdge>, IMutableDirectedAdjacencyListGraph<TVertex, TEdge>
        {
            // The endpoints are added before the edge, as in the overload above. The reversed flag
            // is passed straight to AddEdge.
            if (!g.ContainsVertex(e.Vertex1))
                g.AddVertex(e.Vertex1);

            if (!g.ContainsVertex(e.Vertex2))
                g.AddVertex(e.Vertex2);

            return g.AddEdge(e, reversed);
        }

        /// <summary>
        /// Gets a count of the edges, uses the edge list if purported to be there, else enumerates
        /// the edges of all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="qiEdgeListGraph">True if we should check the graph is an edge list (default)</param>
        /// <returns>The edge count</returns>
        public static int GetEdgeCount<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // When qiEdgeListGraph is false, the edge list is ignored even if the graph has one,
            // and the adjacency lists are walked instead. For example, a graph with 5 edges still
            // gives 5, but only after visiting every vertex.
            if (qiEdgeListGraph) {
                IEdgeListGraph<TVertex, TEdge> el = g as IEdgeListGraph<TVertex, TEdge>;

                if (el != null)
                    return el.EdgeCount;
            }

            int count = 0;
            // Each edge is counted exactly once, because the enumeration yields an undirected edge
            // only from its Vertex1.
            foreach (TEdge e in GetEdgeEnumerable<TGraph, TVertex, TEdge>(g))
                count++;
            return count;
        }

        /// <summary>
        /// Gets a count of the edges, uses the edge list if purported to be there, else enumerates
        /// the edges of all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>The edge count</returns>
        public static int GetEdgeCount<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex> {
                return GetEdgeCount<TGraph, TVertex, TEdge>(g, true);
        }


        /// <summary>
        /// Gets a boolean of whether or not there are no edges, uses the edge list if purported
        /// to be there, if not it enumerates the edges of all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="qiEdgeListGraph">True if we should check the graph is an edge list (default)</param>
        /// <returns>True if the graph has no edges</returns>
        public static bool GetIsEdgesEmpty<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph) {
                IEdgeListGraph<TVertex, TEdge> el = g as IEdgeListGraph<TVertex, TEdge>;

                if (el != null)
                    return el.IsEdgesEmpty;
            }

            // This stops at the first edge found, so a non-empty graph never needs a full walk.
            foreach (TEdge e in GetEdgeEnumerable<TGraph, TVertex, TEdge>(g))
                return false;
            return true;
        }

        /// <summary>
        /// Gets a boolean of whether or not there are no edges, uses the edge list if purported
        /// to be there, if not it enumerates the edges of all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>True if the graph has no edges</returns>
        public static bool GetIsEdgesEmpty<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            return GetIsEdgesEmpty<TGraph, TVertex, TEdge>(g, true);
        }

        /// <summary>
        /// Enumerates the edges, using the IEdgeListGraph interface object if purported to be 
        /// there, else enumerates the edges over all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="qiEdgeListGraph">True if we should check the graph is an edge list (default)</param>
        /// <returns>The enumerator</returns>
        public static IEnumerable<TEdge> GetEdges<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph) {
                IEdgeListGraph<TVertex, TEdge> el = g as IEdgeListGraph<TVertex, TEdge>;
                // The edge list is returned as is, so callers see the graph's own enumeration
                // order and whatever rules it has about changes during enumeration.
                if (el != null)
                    return el.Edges;
            }
            return GetEdgeEnumerable<TGraph, TVertex, TEdge>(g);
        }

        /// <summary>
        /// Enumerates the edges, using the IEdgeListGraph interface object if purported to be 
        /// there, else enumerates the edges over all the vertices
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>The enumerator</returns>
        public static IEnumerable<TEdge> GetEdges<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex> {
            return GetEdges<TGraph, TVertex, TEdge>(g, true);
        }

        /// <summary>
        /// Checks if edge is in graph.  Uses the edge list if purported to be there, else
        /// checks all edges of the the two vertices of the possible edge.
        /// </summary>
        /// <param name="g">The graph.</param>
        /// <param name="e">Graph edge.</param>
        /// <param name="qiEdgeListGraph">True if we should check the graph is an edge list (default)</param>
        /// <returns>True if the graph has the edge</returns>
        public static bool GetContainsEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e, bool qiEdgeListGraph)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph) {
                IEdgeListGraph<TVertex, TEdge> el = g as IEdgeListGraph<TVertex, TEdge>;
                if (el != null)
                    return el.ContainsEdge(e);
            }
            // An edge whose endpoint is absent cannot be in the graph. Returning here also keeps
            // AdjEdges from being asked about an unknown vertex.
            if (!g.ContainsVertex(e.Vertex1) || !g.ContainsVertex(e.Vertex2))
                return false;

            //Normal representations don't allow reverse edge search, hence shows up as n squared
            //For the extreme n sq case should use the edge list representation, ie. set the edge list
            foreach (TEdge ie in g.AdjEdges(g.Source(e), g.Target(e)))
                if (ie.Equals(e))
                    return true;

            return false;
        }

        /// <summary>
        /// Checks if edge is in graph.  Uses the edge list if purported to be there, else
        /// checks all edges of the the two vertices of the possible edge.
        /// </summary>
        /// <param name="g">The graph.</param>
        /// <param name="e">Graph edge.</param>
        /// <returns>True if the graph has the edge</returns>
        public static bool GetContainsEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            return GetContainsEdge<TGraph, TVertex, TEdge>(g, e, true);
        }

        /// <summary>
        /// Enumerates the edges over all the vertices.  For undirected graphs an edge is only
        /// returned from its first vertex.
        /// </summary>
        /// <param name="g">The graph</param>
        /// <returns>The enumerator</returns>
        static IEnumerable<TEdge> GetEdgeEnumerable<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Directed graphs list each edge once, taken from the out-edges of its source vertex.
            // If the graph is directed but lacks IDirectedAdjacencyListGraph, this falls through
            // to the throw below and does not try the undirected path.
            if (g.IsDirected) {
                IDirectedAdjacencyListGraph<TVertex, TEdge> di = g as IDirectedAdjacencyListGraph<TVertex, TEdge>;
                if (di != null) {
                    foreach (TVertex v in g.Vertices) {
                        foreach (TEdge e in di.OutEdges(v)) {
                            yield return e;
                        }
                    }
                    yield break;
                }
            } else {
                IUndirectedAdjacencyListGraph<TVertex, TEdge> ui = g as IUndirectedAdjacencyListGraph<TVertex, TEdge>;
                if (ui != null) {
                    foreach (TVertex v in g.Vertices) {
                        foreach (TEdge e in ui.UEdges(v)) {
                            // An undirected edge appears in the UEdges of both of its endpoints,
                            // so it is only yielded from its Vertex1. That keeps the count, the
                            // emptiness check and the enumeration from seeing it twice. A
                            // self-loop is yielded once as well.
                            if (e.Vertex1.Equals(v))
                                yield return e;
                        }
                    }
                    yield break;
                }
            }

            // This is reached only when the graph implements neither adjacency interface that
            // matches its IsDirected value. Because this is an iterator, the exception is raised
            // on the first MoveNext, not when GetEdgeEnumerable is called.
            throw new Exceptions.NotImplementedException("Graph does not implement an adjacency list");
        }

        /// <summary>
        /// Throws an exception if self-loops are allowed in the graph and an edge of the graph is a self-loop.
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="algorithmName">The name of the algorithm, for the error message</param>
        public static void AssertNoSelfLoops<TGraph, TVertex, TEdge>(TGraph g, String algorithmName)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The check runs only when the graph reports AllowSelfLoops. A graph that forbids them
            // is taken to hold none, so its edges are not scanned.
            if (!g.AllowSelfLoops)
                return;
            // This goes through GetEdges, so the edge list is used when the graph offers one.
            // Otherwise each edge is visited once from the adjacency lists, and the first
            // self-loop found throws.
            foreach (TEdge e in GraphUtilities.GetEdges<TGraph, TVertex, TEdge>(g)) {
                if (e.Vertex1.Equals(e.Vertex2))
                    throw new SelfLoopsNotAllowedException("Algorithm: " + algorithmName + " does not support self-loops");
            }
        }

        /// <summary>
        /// Computes the number of self loops in an enumerable collection of edges.
        /// </summary>
        /// <param name="edges">The collection of edges</param>
        /// <returns>Count of self loops.</returns>
        public static int GetSelfLoopCount<TVertex, TEdge>(IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex> {
            int count = 0;

            foreach (TEdge e in GetSelfLoops<TVertex, TEdge>(edges))
                count++;

            return count;
        }

        /// <summary>
        /// Gets an enumerable collection of self loops from an enumerable collection of edges.
        /// </summary>
        /// <param name="edges">The collection of edges.</param>
        /// <returns>An enumerable collection of self loops.</returns>
        public static IEnumerable<TEdge> GetSelfLoops<TVertex, TEdge>(IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex> {
            foreach (TEdge e in edges) {
                if (e.Vertex1.Equals(e.Vertex2))
                    yield return e;
            }
        }

        /// <summary>
        /// Gets an enumerable collection of edges from an enumerable collection of edges such that the edges in 
        /// the new enumerable collection are not self-loops.
        /// </summary>
        /// <param name="edges">The collection of edges.</param>
        /// <returns>An enumerable collection of edges without self-loops.</returns>
        public static IEnumerable<TEdge> GetNonLoops<TVertex, TEdge>(IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex> {
            foreach (TEdge e in edges) {
                if (!e.Vertex1.Equals(e.Vertex2))
                    yield return e;
            }
        }

        /// <summary>
        /// Gets the edges of an undirected graph which contains a given vertex. This method does 
        /// not use the UInEdges method which exists in the IUndirectedAdjacencyListGraph interface. This is necessary 
        /// to avoid enumerating self-loops twice.
        /// </summary>
        /// <param name="g">The graph</param>
        /// <param name="v">The vertex</param>
        /// <returns>an enumerable collection of the edges in the graph containing v</returns>
        public static IEnumerable<TEdge> GetUEdges2<TGraph, TVertex, TEdge>(TGraph g, TVertex v)
            where TGraph : IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The enumerator is disposed when iteration finishes or when the caller stops early,
            // because the using block sits inside the iterator.
            using (IEnumerator<TEdge> outEnum = g.UEdges(v).GetEnumerator()) {
                while (outEnum.MoveNext()) {
                    TEdge e = outEnum.Current;
                    // Edges with v as either endpoint pass this filter. A self-loop on v is
                    // yielded as often as UEdges lists it, and an undirected edge whose Vertex1
                    // is the other endpoint is kept as well.
                    if (e.Vertex1.Equals(v) || e.Vertex2.Equals(v))
                        yield return e;
                }
            }
        }
    }
}
