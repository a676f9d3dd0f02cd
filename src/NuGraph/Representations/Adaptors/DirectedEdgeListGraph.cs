/*
 * Edge-list view over a directed graph: the base supplies the vertex, edge-list and adjacency
 * members, and this class forwards the four out-edge queries to the wrapped graph unchanged.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
   public class DirectedEdgeListGraph<TGraph, TVertex, TEdge>
    : EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge>,
    IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TGraph : IGraph<TVertex, TEdge>,
    IVertexListGraph<TVertex, TEdge>,
    IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
    {
       /// <summary>
       /// A null graph is rejected by the base constructor.
       /// </summary>
       public DirectedEdgeListGraph(TGraph visitedGraph)
            : base(visitedGraph)
        { }

        #region IDirectedAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Out-degree, emptiness and both OutEdges overloads return whatever the wrapped graph
        /// returns, with no filtering or caching.
        /// </summary>
        public int OutDegree(TVertex v)
        {
            return VisitedGraph.OutDegree(v);
        }

        public bool IsOutEdgesEmpty(TVertex v)
        {
            return VisitedGraph.IsOutEdgesEmpty(v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            return VisitedGraph.OutEdges(v);
        }

        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.OutEdges(u, v);
        }

        #endregion
    }
}
