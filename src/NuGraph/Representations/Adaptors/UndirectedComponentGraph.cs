/*
 * Splits an undirected graph into connected components. The base class asks BuildComponentMap for
 * a component number per vertex and a component count. All undirected adjacency queries pass
 * straight through to the wrapped graph, so edges within a component appear exactly as they do in
 * the wrapped graph.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Algorithms;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    public sealed class UndirectedComponentGraph
        <TGraph, TVertex, TEdge> :
        ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>,
        ISortableVertexListGraph<TVertex, TEdge>,
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>,
                       IVertexListGraph<TVertex, TEdge>,
                       IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Components are sorted by default.
        /// </summary>
        public UndirectedComponentGraph(
            TGraph visitedGraph) :
            this(visitedGraph, true)
        {
        }

        public UndirectedComponentGraph(
            TGraph visitedGraph,
            bool sortComponents) :
            base(visitedGraph, sortComponents)
        {
        }

        /// <summary>
        /// The base class supplies the empty map; ConnectedComponents fills it with each vertex's
        /// component number and returns the number of components, which goes back to the base class
        /// unchanged.
        /// </summary>
        protected override int BuildComponentMap(
            IDictionary<TVertex, int> vertexComponent)
        {
            var componentCount =
                AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge>(VisitedGraph, vertexComponent);
            return componentCount;
        }

        #region IUndirectedAdjacencyListGraph<TVertex,TEdge> Members

        /// <summary>
        /// The component split does not change incident edges, so every undirected query below is
        /// answered by the wrapped graph.
        /// </summary>
        public int UDegree(TVertex v)
        {
            return this.VisitedGraph.UDegree(v);
        }

        public bool IsUEdgesEmpty(TVertex v)
        {
            return VisitedGraph.IsUEdgesEmpty(v);
        }

        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            return this.VisitedGraph.UEdges(v);
        }

        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.UEdges(u, v);
        }

        #endregion
    }
}
