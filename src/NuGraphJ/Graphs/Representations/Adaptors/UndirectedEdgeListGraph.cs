/*
 * Presents a graph with vertex lists and undirected adjacency as an undirected
 * vertex-and-edge-list graph, forwarding each undirected per-vertex query unchanged to
 * VisitedGraph from the base class.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    public sealed class UndirectedEdgeListGraph<TGraph, TVertex, TEdge>
      : EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge>,
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The graph is handed to the base constructor, and this class keeps no state of its own.
        /// </summary>
        public UndirectedEdgeListGraph(TGraph visitedGraph)
          : base(visitedGraph)
        {
        }

        public int UDegree(TVertex v)
        {
            return VisitedGraph.UDegree(v);
        }

        public bool IsUEdgesEmpty(TVertex v)
        {
            return VisitedGraph.IsUEdgesEmpty(v);
        }

        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            return VisitedGraph.UEdges(v);
        }

        /// <summary>
        /// Both endpoints are passed on as given, so any ordering or matching of u and v is up to
        /// VisitedGraph.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.UEdges(u, v);
        }
    }
}
