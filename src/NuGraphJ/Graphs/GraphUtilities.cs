/*
 * Static helpers for generic graphs built on the IEdge, adjacency-list and edge-list interfaces:
 * self-loop tests, first vertex or edge, source vertices, neighbour and edge queries, and copying
 * one graph into another through mapping functions. The edge count, emptiness, listing and
 * membership helpers use the graph's own IEdgeListGraph members when the graph implements that
 * interface and the qiEdgeListGraph flag is true. Otherwise they fall back on the private
 * GetEdgeEnumerable, which rebuilds the edge sequence by walking every vertex's adjacency. The
 * helpers keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;

namespace i2.Notebook.NuGraphJ.Graphs
{
    public static class GraphUtilities
    {
        /// <summary>
        /// Same test as IsSelfLoop; the comparison uses Vertex1's Equals, so a null Vertex1 throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsSelfEdge<TVertex, TEdge>(TEdge e) where TEdge : IEdge<TVertex>
        {
            return e.Vertex1.Equals(e.Vertex2);
        }

        /// <summary>
        /// The end of e that is not v: Vertex2 when v equals Vertex1, otherwise Vertex1.
        /// </summary>
        public static TVertex Opposite<TVertex, TEdge>(this TEdge e, TVertex v) where TEdge : IEdge<TVertex>
        {
            // For a self-loop (A,A) with v = A, Vertex1 equals v, so Vertex2 is returned, which is
            // A itself.
            return e.Vertex1.Equals(v) ? e.Vertex2 : e.Vertex1;
        }

        public static bool IsSelfLoop<TVertex, TEdge>(TEdge e) where TEdge : IEdge<TVertex>
        {
            return e.Vertex1.Equals(e.Vertex2);
        }

        /// <summary>
        /// Returns the first vertex the graph enumerates, or default(TVertex) when there are none.
        /// For value-type vertices that default can't be told apart from a real vertex with the
        /// same value.
        /// </summary>
        public static TVertex FirstVertex<TVertex, TEdge>(this IVertexListGraph<TVertex, TEdge> g) where TEdge : IEdge<TVertex>
        {
            foreach (var vertex in g.Vertices)
            {
                return vertex;
            }

            return default(TVertex);
        }

        /// <summary>
        /// Same pattern as FirstVertex over g.Edges. An empty graph gives default(TEdge), which is
        /// null for reference-type edges.
        /// </summary>
        public static TEdge FirstEdge<TVertex, TEdge>(IEdgeListGraph<TVertex, TEdge> g) where TEdge : IEdge<TVertex>
        {
            foreach (var edge in g.Edges)
            {
                return edge;
            }

            return default(TEdge);
        }

        /// <summary>
        /// Collects vertices with in-degree zero in the graph's vertex order; an empty graph yields
        /// an empty list.
        /// </summary>
        public static List<TVertex> GetSources<TGraph, TVertex, TEdge>(TGraph g) where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            var sources = new List<TVertex>();
            foreach (var vertex in g.Vertices)
            {
                if (g.InDegree(vertex) == 0)
                {
                    sources.Add(vertex);
                }
            }

            return sources;
        }

        /// <summary>
        /// Both endpoints are added before the edge so that AddEdge sees them in the graph. The
        /// AddVertex results are ignored and only AddEdge's result is returned. For a self-loop the
        /// same vertex is passed to AddVertex twice.
        /// </summary>
        public static bool AddVerticesAndEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e) where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            g.AddVertex(e.Vertex1);
            g.AddVertex(e.Vertex2);
            return g.AddEdge(e);
        }

        /// <summary>
        /// Same order as the other overload, but the edge is added through the directed-graph
        /// AddEdge with the reversed flag passed through unchanged.
        /// </summary>
        public static bool AddVerticesAndEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e, bool reversed) where TGraph : IVertexMutableGraph<TVertex, TEdge>, IMutableDirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            g.AddVertex(e.Vertex1);
            g.AddVertex(e.Vertex2);
            return g.AddEdge(e, reversed);
        }

        /// <summary>
        /// Passing false for qiEdgeListGraph forces a full adjacency walk even when the graph keeps
        /// its own EdgeCount. That costs time proportional to the vertex count plus the number of
        /// edges visited.
        /// </summary>
        public static int GetEdgeCount<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph = true) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph)
            {
                if (g is IEdgeListGraph<TVertex, TEdge> edgeListGraph)
                {
                    return edgeListGraph.EdgeCount;
                }
            }

            var count = 0;
            foreach (var e in GetEdgeEnumerable<TGraph, TVertex, TEdge>(g))
            {
                count++;
            }

            return count;
        }

        public static bool GetIsEdgesEmpty<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph = true) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph)
            {
                if (g is IEdgeListGraph<TVertex, TEdge> edgeListGraph)
                {
                    return edgeListGraph.IsEdgesEmpty;
                }
            }

            // The first edge produced ends the scan, so a non-empty graph stops after one edge is
            // found.
            foreach (var e in GetEdgeEnumerable<TGraph, TVertex, TEdge>(g))
            {
                return false;
            }

            return true;
        }

        public static IEnumerable<TEdge> GetEdges<TGraph, TVertex, TEdge>(TGraph g) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            return GetEdges<TGraph, TVertex, TEdge>(g, true);
        }

        /// <summary>
        /// When the graph's own Edges sequence is returned, the caller receives whatever that
        /// property gives, not a list built here.
        /// </summary>
        public static IEnumerable<TEdge> GetEdges<TGraph, TVertex, TEdge>(TGraph g, bool qiEdgeListGraph) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph)
            {
                if (g is IEdgeListGraph<TVertex, TEdge> edgeListGraph)
                {
                    return edgeListGraph.Edges;
                }
            }

            return GetEdgeEnumerable<TGraph, TVertex, TEdge>(g);
        }

        public static bool GetContainsEdge<TGraph, TVertex, TEdge>(TGraph g, TEdge e, bool qiEdgeListGraph = true) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (qiEdgeListGraph)
            {
                if (g is IEdgeListGraph<TVertex, TEdge> edgeListGraph)
                {
                    return edgeListGraph.ContainsEdge(e);
                }
            }

            // Without both endpoints the edge can't be present, and the adjacency lookup below is
            // skipped.
            if (!g.ContainsVertex(e.Vertex1) || !g.ContainsVertex(e.Vertex2))
            {
                return false;
            }

            // Scans only the edges that AdjEdges reports for the edge's source and target. A match
            // is decided by the edge's Equals, not by endpoints alone, so a parallel edge between
            // the same two vertices does not count.
            foreach (var edge in g.AdjEdges(g.Source(e), g.Target(e)))
            {
                if (edge.Equals(e))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Because this is an iterator, nothing runs, including the NotImplementedException, until
        /// the caller first enumerates the result.
        /// </summary>
        private static IEnumerable<TEdge> GetEdgeEnumerable<TGraph, TVertex, TEdge>(TGraph g) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (g.IsDirected)
            {
                var directedGraph = g as IDirectedAdjacencyListGraph<TVertex, TEdge>;
                if (directedGraph != null)
                {
                    // In a directed graph each edge is visited once, taken from the out-edges of
                    // the vertex it is reached from.
                    foreach (var vertex in g.Vertices)
                    {
                        foreach (var edge in directedGraph.OutEdges(vertex))
                        {
                            yield return edge;
                        }
                    }

                    yield break;
                }
            }
            else
            {
                var undirectedGraph = g as IUndirectedAdjacencyListGraph<TVertex, TEdge>;
                if (undirectedGraph != null)
                {
                    foreach (var vertex in g.Vertices)
                    {
                        foreach (var edge in undirectedGraph.UEdges(vertex))
                        {
                            // An undirected edge (A,B) is listed from both A and B, so it is only
                            // yielded at the vertex equal to Vertex1, here A, to avoid emitting it
                            // twice.
                            if (edge.Vertex1.Equals(vertex))
                            {
                                yield return edge;
                            }
                        }
                    }

                    yield break;
                }
            }

            // Reached when IsDirected is true but the graph lacks IDirectedAdjacencyListGraph, or
            // when it is false and the graph lacks IUndirectedAdjacencyListGraph.
            throw new NotImplementedException("Graph does not implement an adjacency list");
        }

        /// <summary>
        /// Returns at once when AllowSelfLoops is false. Otherwise it enumerates all edges and
        /// throws SelfLoopsNotAllowedException at the first edge whose two ends are equal, naming
        /// algorithmName in the message.
        /// </summary>
        public static void AssertNoSelfLoops<TGraph, TVertex, TEdge>(TGraph g, string algorithmName) where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (!g.AllowSelfLoops)
            {
                return;
            }

            foreach (var edge in GetEdges<TGraph, TVertex, TEdge>(g))
            {
                if (edge.Vertex1.Equals(edge.Vertex2))
                {
                    throw new SelfLoopsNotAllowedException("Algorithm: " + algorithmName + " does not support self-loops");
                }
            }
        }

        /// <summary>
        /// Counts by fully enumerating GetSelfLoops, so the input sequence is traversed once.
        /// </summary>
        public static int GetSelfLoopCount<TVertex, TEdge>(IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex>
        {
            var count = 0;
            foreach (var e in GetSelfLoops<TVertex, TEdge>(edges))
            {
                count++;
            }

            return count;
        }

        public static IEnumerable<TEdge> GetSelfLoops<TVertex, TEdge>(IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex>
        {
            foreach (var edge in edges)
            {
                if (edge.Vertex1.Equals(edge.Vertex2))
                {
                    yield return edge;
                }
            }
        }

        /// <summary>
        /// Lazily filters the sequence; each enumeration of the result re-enumerates the source
        /// edges.
        /// </summary>
        public static IEnumerable<TEdge> GetNonLoops<TVertex, TEdge>(this IEnumerable<TEdge> edges) where TEdge : IEdge<TVertex>
        {
            foreach (var edge in edges)
            {
                if (!edge.Vertex1.Equals(edge.Vertex2))
                {
                    yield return edge;
                }
            }
        }

        /// <summary>
        /// When the graph reports itself as directed, only edges whose Vertex1 is v are yielded.
        /// Otherwise every edge from UEdges(v) is passed through unchanged.
        /// </summary>
        public static IEnumerable<TEdge> GetUEdges2<TGraph, TVertex, TEdge>(TGraph g, TVertex v) where TGraph : IUndirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {
            if (g.IsDirected)
            {
                foreach (var edge in g.UEdges(v))
                {
                    if (edge.Vertex1.Equals(v))
                    {
                        yield return edge;
                    }
                }
            }
            else
            {
                foreach (var edge in g.UEdges(v))
                {
                    yield return edge;
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if g does not also implement
        /// IDirectedAdjacencyListGraph. Neighbours from out-edges come first, then new ones from
        /// in-edges. Duplicates are dropped with a linear List.Contains, so a vertex joined by
        /// several edges appears once. A self-loop puts the vertex itself in its own list.
        /// </summary>
        public static List<TVertex> GetAllNeighbours<TVertex, TEdge>(IBidirectionalAdjacencyListGraph<TVertex, TEdge> g, TVertex vertex) where TEdge : IEdge<TVertex>
        {
            List<TVertex> vertices = new List<TVertex>();
            foreach (var edge in ((IDirectedAdjacencyListGraph<TVertex, TEdge>)g).OutEdges(vertex))
            {
                var toAdd = g.Opposite(edge, vertex);
                if (!vertices.Contains(toAdd))
                {
                    vertices.Add(toAdd);
                }
            }

            foreach (var edge in g.InEdges(vertex))
            {
                var toAdd = g.Opposite(edge, vertex);
                if (!vertices.Contains(toAdd))
                {
                    vertices.Add(toAdd);
                }
            }

            return vertices;
        }

        /// <summary>
        /// Same deduplication as GetAllNeighbours, using only the edges AdjEdges returns for the
        /// vertex.
        /// </summary>
        public static List<TVertex> GetNeighbours<TVertex, TEdge>(IAdjacencyListGraph<TVertex, TEdge> g, TVertex vertex) where TEdge : IEdge<TVertex>
        {
            var vertices = new List<TVertex>();
            foreach (var edge in g.AdjEdges(vertex))
            {
                var toAdd = g.Opposite(edge, vertex);
                if (!vertices.Contains(toAdd))
                {
                    vertices.Add(toAdd);
                }
            }

            return vertices;
        }

        /// <summary>
        /// Every adjacent edge of a set1 vertex whose other end is in set2 is added, with no
        /// deduplication. An edge (A,B) with A and B in both sets is added twice, once from A and
        /// once from B. A vertex repeated in set1 also repeats its edges.
        /// </summary>
        public static List<TEdge> GetEdgesBetween<TGraph, TVertex, TEdge>(TGraph g, IEnumerable<TVertex> set1, List<TVertex> set2) where TGraph : IAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
        {

            var edges = new List<TEdge>();

            foreach (var vertex in set1)
            {
                foreach (var edge in g.AdjEdges(vertex))
                {
                    var opposite = g.Opposite(edge, vertex);
                    if (set2.Contains(opposite))
                    {
                        edges.Add(edge);
                    }
                }
            }

            return edges;
        }

        public static TNewGraph ConvertGraph<TOldGraph, TOldVertex, TOldEdge, TNewGraph, TNewVertex, TNewEdge>(TOldGraph oldGraph, TNewGraph newGraph, Func<TOldVertex, TNewVertex> vertexMapperFunc, Func<TOldEdge, TNewEdge> edgeMapperFunc) where TOldGraph : IVertexListGraph<TOldVertex, TOldEdge>, IEdgeListGraph<TOldVertex, TOldEdge> where TOldEdge : IEdge<TOldVertex> where TNewGraph : IMutableGraph<TNewVertex, TNewEdge> where TNewEdge : IEdge<TNewVertex>
        {
            // The vertex mapper is checked before any vertex is added.
            if (vertexMapperFunc == null) { throw new ArgumentNullException("vertexMapperFunc"); }

            foreach (var vertex in oldGraph.Vertices)
            {
                var newVertex = vertexMapperFunc(vertex);
                // The mapper is called once per old vertex, and AddVertex's result is ignored.
                newGraph.AddVertex(newVertex);
            }

            // This check runs only after all vertices are in newGraph. A null edge mapper
            // therefore throws with newGraph already holding the mapped vertices.
            if (edgeMapperFunc == null) { throw new ArgumentNullException("edgeMapperFunc"); }

            foreach (var edge in oldGraph.Edges)
            {
                var newEdge = edgeMapperFunc(edge);
                // AddEdge's result is ignored, and the same newGraph instance passed in is
                // returned.
                newGraph.AddEdge(newEdge);
            }

            return newGraph;
        }
    }
}
