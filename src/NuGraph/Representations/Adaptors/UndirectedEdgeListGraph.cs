/*
 * Adds the undirected incident-edge queries to an edge-list adaptor over an undirected graph. Each
 * of them passes straight through to the wrapped graph, so degrees, self-loop handling and
 * filtering are whatever the wrapped graph provides.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class UndirectedEdgeListGraph
        <TGraph, TVertex, TEdge> :
        EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge>,
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>,
                       IVertexListGraph<TVertex, TEdge>,
                       IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public UndirectedEdgeListGraph(
            TGraph visitedGraph) :
            base(visitedGraph)
        {
        }

        #region IUndirectedAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Returns the wrapped graph's degree unchanged, so any self-loop counting is the wrapped
        /// graph's.
        /// </summary>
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
        /// Both vertices are forwarded in the order given, so the wrapped graph decides how the
        /// pair is matched.
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.UEdges(u, v);
        }

        #endregion
    }
}
