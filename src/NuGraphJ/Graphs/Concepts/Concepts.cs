/*
 * Composite graph concepts with no members of their own: each interface only joins others, so one
 * generic constraint can ask for several capabilities at once, and a graph class gains them all by
 * implementing the combined interface.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Concepts {
    /// <summary>
    /// An INgPredicate over edges, with the vertex type tied to the edge type through the IEdge
    /// constraint.
    /// </summary>
    public interface IEdgePredicate<TVertex, TEdge> : INgPredicate<TEdge> where TEdge : IEdge<TVertex> {
    }
    public interface IVertexPredicate<TVertex> : INgPredicate<TVertex> {
    }
    public interface IObservableGraph<TVertex, TEdge> : IVertexObservableGraph<TVertex, TEdge>, IEdgeObservableGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    /// <summary>
    /// A graph that offers undirected adjacency and bidirectional adjacency at once.
    /// </summary>
    public interface IHybridAdjacencyListGraph<TVertex, TEdge> : IUndirectedAdjacencyListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
}

namespace i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals {
    public interface IVertexAndEdgeListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    /// <summary>
    /// The same pairing that TopologicalSortAlgorithm lists as two separate constraints on its
    /// graph type.
    /// </summary>
    public interface IDirectedVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    public interface IBidirectionalVertexListGraph<TVertex, TEdge> : IDirectedVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    public interface IUndirectedVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    public interface IDirectedVertexAndEdgeListGraph<TVertex, TEdge> : IVertexAndEdgeListGraph<TVertex, TEdge>, IDirectedVertexListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    /// <summary>
    /// Inherits IVertexListGraph through both of its bases; C# merges such repeated interfaces, so
    /// a class implements each member only once.
    /// </summary>
    public interface IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge> : IDirectedVertexAndEdgeListGraph<TVertex, TEdge>, IBidirectionalVertexListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
    public interface IUndirectedVertexAndEdgeListGraph<TVertex, TEdge> : IVertexAndEdgeListGraph<TVertex, TEdge>, IUndirectedVertexListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
    }
}
