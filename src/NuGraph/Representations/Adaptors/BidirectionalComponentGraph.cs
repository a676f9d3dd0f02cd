/*
 * Builds a component graph over a graph that already answers in-edge queries, and passes those
 * in-edge and degree queries straight through to it. The component map comes from running
 * connected components on an undirected view of the wrapped graph, so edge direction plays no part
 * in which vertices share a component.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
   public sealed class BidirectionalComponentGraph<TGraph, TVertex, TEdge>
    : DirectedComponentGraph<TGraph, TVertex, TEdge>,
   IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
    where TGraph : IGraph<TVertex, TEdge>,
    IVertexListGraph<TVertex, TEdge>,
    IBidirectionalAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex> 
    {

        /// <summary>
        /// The one-argument constructor always asks the base to sort components.
        /// </summary>
        public BidirectionalComponentGraph(TGraph visitedGraph)
            : this(visitedGraph, true) { }

        public BidirectionalComponentGraph(TGraph visitedGraph, bool sortComponents)
            : base(visitedGraph, sortComponents)
        { }

        /// <summary>
        /// Fills vertexComponent with a component number for each vertex and returns how many
        /// components there are; vertices joined only by an edge a→b still share a component
        /// because the undirected view lets the search cross that edge either way.
        /// </summary>
        protected override int BuildComponentMap(IDictionary<TVertex, int> vertexComponent)
        {
            UndirectedBidirectionalGraph<TGraph, TVertex, TEdge> undirectedVisitedGraph
                = new UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>(VisitedGraph);

            int componentCount = AlgorithmUtilities.ConnectedComponents<UndirectedBidirectionalGraph<TGraph, TVertex, TEdge>, TVertex, TEdge>
                (undirectedVisitedGraph, vertexComponent);

            return componentCount;
        }
 

        #region IBidirectionalAdjacencyListGraph<TVertex,TEdge> Members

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
