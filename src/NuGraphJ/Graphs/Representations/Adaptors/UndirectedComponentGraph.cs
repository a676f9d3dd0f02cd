/*
 * Groups the vertices of an undirected graph into connected components through
 * ComponentAdaptorGraphBase. This class supplies only the step that fills the vertex-to-component
 * map, using AlgorithmUtilities.ConnectedComponents. Its undirected members forward unchanged to
 * the visited graph, so component grouping adds no edge filtering.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
    public sealed class UndirectedComponentGraph<TGraph, TVertex, TEdge>
        : ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>, ISortableVertexListGraph<TVertex, TEdge>, IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Passes a null map to the two-argument constructor.
        /// </summary>
        public UndirectedComponentGraph(TGraph visitedGraph)
            : this(visitedGraph, null)
        {
        }

        public UndirectedComponentGraph(TGraph visitedGraph,
            IDictionary<TVertex, int> componentMap)
                : base(visitedGraph, componentMap)
        {
        }

        /// <summary>
        /// Fills vertexComponent with each vertex's component number and returns the int that
        /// ConnectedComponents produces.
        /// </summary>
        protected override int BuildComponentMap(IDictionary<TVertex, int> vertexComponent)
        {
            return AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge>(VisitedGraph, vertexComponent);
        }

        #region undirected access

        /// <summary>
        /// These members apply no filtering, so they give exactly the visited graph's undirected
        /// edges and degrees.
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

        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.UEdges(u, v);
        }

        #endregion
    }
}
