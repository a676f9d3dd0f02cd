/*
 * Extends the directed edge-list view with in-edge queries, each forwarded unchanged to the
 * wrapped graph, which must already be bidirectional; no in-edge index is built here.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class BidirectionalEdgeListGraph<TGraph, TVertex, TEdge>
   : DirectedEdgeListGraph<TGraph, TVertex, TEdge>,
  IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
   where TGraph : IGraph<TVertex, TEdge>,
   IVertexListGraph<TVertex, TEdge>,
   IBidirectionalAdjacencyListGraph<TVertex, TEdge>
   where TEdge : IEdge<TVertex>
    {
        public BidirectionalEdgeListGraph(TGraph visitedGraph)
            : base(visitedGraph)
        { }

        #region IBidirectionalAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Degree comes straight from the wrapped graph, so self-loops count however that graph
        /// counts them, rather than through the in-plus-out sum computed by the bidirectional
        /// directed view.
        /// </summary>
        public int Degree(TVertex v)
        {
            return VisitedGraph.Degree(v);
        }

        public int InDegree(TVertex v)
        {
            return VisitedGraph.InDegree(v);
        }

        public bool IsInEdgesEmpty(TVertex v)
        {
            return VisitedGraph.IsInEdgesEmpty(v);
        }

        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            return VisitedGraph.InEdges(v);
        }

        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.InEdges(u, v);
        } 
        #endregion


    }
}
