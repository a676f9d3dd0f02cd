/*
 * Declares the shared contracts of a graph and layout library: delegates for callbacks and
 * factories, read-only and mutable graph interfaces, algorithm observer hooks, layout and
 * tree-layout abstractions, and option enums for layout, flow, serialization and network analysis.
 * Everything is interfaces, delegates, enums or constants, so all behaviour lives in the
 * implementing classes. Nearly every generic type ties the edge type to the vertex type with the
 * constraint TEdge : IEdge<TVertex>, so one vertex type flows unchanged through graphs, algorithms
 * and layouts. The graph interfaces are built up by inheritance, so a class that implements a
 * richer interface must supply every member of each interface it extends.
 */
namespace i2.Notebook.NuGraphJ.Graphs {
    /// <summary>
    /// Callback that gets an edge together with a vertex passed as its source. Tree-builder
    /// algorithms use it for their tree-edge observers.
    /// </summary>
    public delegate void VertexEdgeAction<TVertex, TEdge>(TVertex sourceVertex, TEdge edge) where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>;
    /// <summary>
    /// Takes no arguments, so a factory built from it has to hold whatever state it needs to make a
    /// new vertex.
    /// </summary>
    public delegate TVertex VertexFactory<TVertex>();
    /// <summary>
    /// Maps a vertex to a string, which lets a vertex be labelled or keyed without the vertex type
    /// having to implement INgIdentifiable.
    /// </summary>
    public delegate string VertexIdentity<TVertex>(TVertex v);
}

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms {
    /// <summary>
    /// Common base for graph algorithms. VisitedGraph has only a getter, so this contract gives no
    /// way to swap the graph after construction. TGraph is constrained to IGraph, so any algorithm
    /// can ask it for Source, Target and Opposite.
    /// </summary>
    public interface IGraphAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        TGraph VisitedGraph {
            get;
        }
    }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Concepts {
    /// <summary>
    /// Every observer hook in these interfaces comes as an Add and Remove pair taking the same
    /// delegate type, so a caller can attach a handler for a run and detach it afterwards.
    /// </summary>
    public interface IDistanceRecorderAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        /// <summary>
        /// Registers a callback for the vertex-initialisation event.
        /// </summary>
        void AddInitializeVertexObserver(VertexAction<TVertex> action);
        void RemoveInitializeVertexObserver(VertexAction<TVertex> action);
        /// <summary>
        /// Has the same signature as AddDiscoverVertexObserver in IVertexTimeStamperAlgorithm, so a
        /// class implementing both interfaces can satisfy both with one public method.
        /// </summary>
        void AddDiscoverVertexObserver(VertexAction<TVertex> action);
        void RemoveDiscoverVertexObserver(VertexAction<TVertex> action);
    }
    /// <summary>
    /// Unlike IVertexColorizerAlgorithm, which answers one vertex per call, this exposes the whole
    /// edge-to-colour map as a dictionary.
    /// </summary>
    public interface IEdgeColorizerAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        System.Collections.Generic.IDictionary<TEdge, i2.Notebook.NuGraphJ.Graphs.GraphColor> EdgeColors {
            get;
        }
    }
    public interface IEdgePredecessorRecorderAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        /// <summary>
        /// Discover-tree-edge observers take an EdgeEdgeAction, while finish-edge observers take an
        /// EdgeAction, so handlers for the two events are not interchangeable.
        /// </summary>
        void AddDiscoverTreeEdgeObserver(i2.Notebook.NuGraphJ.Graphs.EdgeEdgeAction<TVertex, TEdge> action);
        void RemoveDiscoverTreeEdgeObserver(i2.Notebook.NuGraphJ.Graphs.EdgeEdgeAction<TVertex, TEdge> action);
        void AddFinishEdgeObserver(i2.Notebook.NuGraphJ.Graphs.EdgeAction<TVertex, TEdge> action);
        void RemoveFinishEdgeObserver(i2.Notebook.NuGraphJ.Graphs.EdgeAction<TVertex, TEdge> action);
    }
    /// <summary>
    /// Exposes the tree-edge event as a VertexEdgeAction, so each handler gets a vertex as well as
    /// the edge.
    /// </summary>
    public interface ITreeBuilderAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        void AddTreeEdgeObserver(i2.Notebook.NuGraphJ.Graphs.VertexEdgeAction<TVertex, TEdge> action);
        void RemoveTreeEdgeObserver(i2.Notebook.NuGraphJ.Graphs.VertexEdgeAction<TVertex, TEdge> action);
    }
    public interface IVertexColorizerAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        i2.Notebook.NuGraphJ.Graphs.GraphColor GetVertexColor(TVertex v);
    }
    /// <summary>
    /// Extends ITreeBuilderAlgorithm, so any implementation has to offer tree-edge observers as
    /// well as start- and finish-vertex observers.
    /// </summary>
    public interface IVertexPredecessorRecorderAlgorithm<TVertex, TEdge> : ITreeBuilderAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        void AddStartVertexObserver(VertexAction<TVertex> action);
        void RemoveStartVertexObserver(VertexAction<TVertex> action);
        void AddFinishVertexObserver(VertexAction<TVertex> action);
        void RemoveFinishVertexObserver(VertexAction<TVertex> action);
    }
    /// <summary>
    /// Unlike IDistanceRecorderAlgorithm, this pairs the discover hook with a finish hook.
    /// </summary>
    public interface IVertexTimeStamperAlgorithm<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        void AddDiscoverVertexObserver(VertexAction<TVertex> action);
        void RemoveDiscoverVertexObserver(VertexAction<TVertex> action);
        void AddFinishVertexObserver(VertexAction<TVertex> action);
        void RemoveFinishVertexObserver(VertexAction<TVertex> action);
    }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity {
    /// <summary>
    /// Re-lists INgComputation, which IGraphAlgorithm already brings in; the duplicate changes
    /// nothing in C#.
    /// </summary>
    public interface IConnectedComponentAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Algorithms.IGraphAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        /// <summary>
        /// Components maps each vertex to an int, and ComponentCount reports how many components
        /// there are.
        /// </summary>
        int ComponentCount {
            get;
        }
        System.Collections.Generic.IDictionary<TVertex, int> Components {
            get;
        }
    }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumCostFlow {
    /// <summary>
    /// Pivot rules for the minimum cost flow code. Enum members take values 0, 1, 2 and so on in
    /// declaration order, so reordering them changes any stored or cast value.
    /// </summary>
    public enum PivotTypeEnum { FirstEligible, BestEligible, BlockSearch, CandidateList, AlteringCandidateList }
    /// <summary>
    /// Outcome of a minimum cost flow problem.
    /// </summary>
    public enum ProblemTypeEnum { Infeasible, Optimal, Unbounded }
    public enum SupplyTypeEnum { GEQ, LEQ }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath {
    /// <summary>
    /// A relaxer gathers three pieces: a starting distance, a way to extend a distance by an edge
    /// weight, and an int ordering of two distances. Swapping the implementation changes how path
    /// lengths are built and compared without changing the interface.
    /// </summary>
    public interface IDistanceRelaxer {
        double InitialDistance { get; }
        double Combine(double distance, double weight);
        int Compare(double x, double y);
    }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.TopologicalSort {
    /// <summary>
    /// The callback gets a layer index and the vertices in that layer. Because vertices is an
    /// IEnumerable, a handler that needs the set later should copy it rather than keep the
    /// reference.
    /// </summary>
    public delegate void LayerFinished<TVertex>(int layerIndex, System.Collections.Generic.IEnumerable<TVertex> vertices);
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex {
    /// <summary>
    /// Internal, so it can only be used inside this assembly.
    /// </summary>
    internal enum DedgeType { Target_Edges, Source_Edges, All_Edges }
}
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph {
    /// <summary>
    /// Plain int constants instead of an enum, so the values store and compare as ints with no
    /// casts. Pale is 0, the default of an int field or a fresh int array element.
    /// </summary>
    internal static class PsgArcColor { public const int Pale = 0, Red = 1, Blue = 2; }
}
namespace i2.Notebook.NuGraphJ.Graphs.Compatibility {
    public enum GmpListPos { Before, After }
}
namespace i2.Notebook.NuGraphJ.Graphs.Concepts {
    /// <summary>
    /// Base adjacency contract. The two AdjEdges overloads return the edges at one vertex, or the
    /// edges between two given vertices.
    /// </summary>
    public interface IAdjacencyListGraph<TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Concepts.IGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        int AdjDegree(TVertex v);
        bool IsAdjEdgesEmpty(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> AdjEdges(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v);
    }
    /// <summary>
    /// Adds incoming-edge queries and a total Degree to the out-edge queries it inherits from
    /// IDirectedAdjacencyListGraph.
    /// </summary>
    public interface IBidirectionalAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int Degree(TVertex v);
        int InDegree(TVertex v);
        bool IsInEdgesEmpty(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> InEdges(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> InEdges(TVertex u, TVertex v);
    }
    /// <summary>
    /// Directed counterpart of the adjacency members: out-degree, emptiness test and out-edge
    /// sequences, again for one vertex or for a given pair.
    /// </summary>
    public interface IDirectedAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int OutDegree(TVertex v);
        bool IsOutEdgesEmpty(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> OutEdges(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> OutEdges(TVertex u, TVertex v);
    }
    /// <summary>
    /// Creates an edge between two vertices. Which vertex counts as source is left to the graph's
    /// Source and Target.
    /// </summary>
    public interface IEdgeFactory<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        TEdge CreateEdge(TVertex v1, TVertex v2);
    }
    /// <summary>
    /// Edge enumeration contract. EdgeCount and IsEdgesEmpty are separate members, so an
    /// implementation can answer emptiness without counting.
    /// </summary>
    public interface IEdgeListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int EdgeCount { get; }
        bool IsEdgesEmpty { get; }
        System.Collections.Generic.IEnumerable<TEdge> Edges { get; }
        bool ContainsEdge(TEdge e);
    }
    /// <summary>
    /// Single-edge operations return bool, while batch operations return int.
    /// </summary>
    public interface IEdgeMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        bool AddEdge(TEdge e);
        int AddEdges(System.Collections.Generic.IEnumerable<TEdge> edges);
        bool RemoveEdge(TEdge e);
        int RemoveEdges(System.Collections.Generic.IEnumerable<TEdge> edges);
    }
    /// <summary>
    /// Adds EdgeAdded and EdgeRemoved events on top of the edge mutation methods, so listeners can
    /// track changes made through this interface.
    /// </summary>
    public interface IEdgeObservableGraph<TVertex, TEdge> : IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        event EdgeAction<TVertex, TEdge> EdgeAdded;
        event EdgeAction<TVertex, TEdge> EdgeRemoved;
    }
    /// <summary>
    /// Reversal is done in place through ReverseEdge and ReverseEdges, and the EdgeReversed event
    /// lets listeners follow these changes.
    /// </summary>
    public interface IEdgeReversibleGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        event EdgeAction<TVertex, TEdge> EdgeReversed;
        void ReverseEdge(TEdge e);
        void ReverseEdges(System.Collections.Generic.IEnumerable<TEdge> edges);
    }
    /// <summary>
    /// An edge only stores two endpoints, Vertex1 and Vertex2. Direction is asked of the graph
    /// through Source(e) and Target(e), so the same edge type can serve directed and undirected
    /// graphs.
    /// </summary>
    public interface IEdge<TVertex> {
        TVertex Vertex1 { get; }
        TVertex Vertex2 { get; }
    }
    /// <summary>
    /// The second overload takes starting vertex and edge capacities.
    /// </summary>
    public interface IGraphFactory<TGraph, TVertex, TEdge> where TGraph : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        TGraph CreateGraph();
        TGraph CreateGraph(int initialVertexCapacity, int initialEdgeCapacity);
    }
    /// <summary>
    /// Root graph contract. IsDirected, AllowSelfLoops and AllowParallelEdges describe the graph's
    /// rules. Opposite takes an edge and one of its endpoints and returns a vertex.
    /// </summary>
    public interface IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        bool IsDirected { get; }
        bool AllowSelfLoops { get; }
        bool AllowParallelEdges { get; }
        TVertex Source(TEdge e);
        TVertex Target(TEdge e);
        TVertex Opposite(TEdge e, TVertex v);
    }
    /// <summary>
    /// Edge factory for edges that must also implement INgIdentifiable; the caller supplies the id
    /// string along with source and target.
    /// </summary>
    public interface IIdentifiableEdgeFactory<TVertex, TEdge> where TEdge : INgIdentifiable, IEdge<TVertex> {
        TEdge CreateEdge(TVertex source, TVertex target, string id);
    }
    /// <summary>
    /// Vertex factory that takes the id from the caller, unlike IVertexFactory, whose CreateVertex
    /// takes no arguments.
    /// </summary>
    public interface IIdentifiableVertexFactory<TVertex> where TVertex : INgIdentifiable {
        TVertex CreateVertex(string id);
    }
    /// <summary>
    /// Navigation contract where each member takes an edge, plus a vertex for the out-edge steps,
    /// and returns another edge. Callers walk these structures one step per call.
    /// </summary>
    public interface IMappedGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        TEdge Reversal(TEdge e);
        TEdge OutEdgeSuccessor(TVertex v, TEdge e);
        TEdge OutEdgePredecessor(TVertex v, TEdge e);
        TEdge FaceCycleSuccessor(TEdge e);
        TEdge FaceCyclePredecessor(TEdge e);
    }
    /// <summary>
    /// Adds bulk removal around one vertex: clear all its adjacent edges, or remove those matching
    /// a predicate, returning an int.
    /// </summary>
    public interface IMutableAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        void ClearAdjEdges(TVertex v);
        int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
    }
    /// <summary>
    /// Merges the bidirectional read side with the directed and plain mutable write sides.
    /// ClearEdges, ClearInEdges and RemoveInEdgeIf are its own additions.
    /// </summary>
    public interface IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge> : IBidirectionalAdjacencyListGraph<TVertex, TEdge>, IMutableDirectedAdjacencyListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>, IMutableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        void ClearEdges(TVertex v);
        void ClearInEdges(TVertex v);
        int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
    }
    public interface IMutableDirectedAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, IMutableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        /// <summary>
        /// This overload of AddEdge takes a reversed flag along with the edge.
        /// </summary>
        bool AddEdge(TEdge e, bool reversed);
        void ClearOutEdges(TVertex v);
        int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
    }
    /// <summary>
    /// Graph-wide predicate removal, unlike the per-vertex RemoveAdjEdgeIf.
    /// </summary>
    public interface IMutableEdgeListGraph<TVertex, TEdge> : IEdgeListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred);
    }
    /// <summary>
    /// Combines vertex and edge mutation and adds a single Clear.
    /// </summary>
    public interface IMutableGraph<TVertex, TEdge> : IEdgeMutableGraph<TVertex, TEdge>, IVertexMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        void Clear();
    }
    /// <summary>
    /// Undirected mutable variant; its per-vertex clear and remove members work on UEdges.
    /// </summary>
    public interface IMutableUndirectedAdjacencyListGraph<TVertex, TEdge> : IUndirectedAdjacencyListGraph<TVertex, TEdge>, IMutableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        void ClearUEdges(TVertex v);
        int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred);
    }
    /// <summary>
    /// Vertex-side counterpart of IMutableEdgeListGraph, removing vertices by predicate and
    /// returning an int.
    /// </summary>
    public interface IMutableVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IVertexMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int RemoveVertexIf(IVertexPredicate<TVertex> pred);
    }
    /// <summary>
    /// Combines edge enumeration with in-place reversal and adds reversal of every edge matching a
    /// predicate.
    /// </summary>
    public interface IReversibleEdgeListGraph<TVertex, TEdge> : IEdgeListGraph<TVertex, TEdge>, IEdgeReversibleGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int ReverseEdgeIf(IEdgePredicate<TVertex, TEdge> pred);
    }
    /// <summary>
    /// Takes an IComparer&lt;TEdge&gt; and returns a sequence, so the ordering is given per call
    /// instead of being fixed by the graph.
    /// </summary>
    public interface ISortableAdjacencyListGraph<TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Concepts.IAdjacencyListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TEdge> SortAdjEdges(TVertex v, System.Collections.Generic.IComparer<TEdge> comp);
    }
    /// <summary>
    /// Adds in-edge sorting to the out-edge and adjacency sorting it inherits from
    /// ISortableDirectedAdjacencyListGraph.
    /// </summary>
    public interface ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge> : IBidirectionalAdjacencyListGraph<TVertex, TEdge>, ISortableDirectedAdjacencyListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>, ISortableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TEdge> SortInEdges(TVertex v, System.Collections.Generic.IComparer<TEdge> comp);
    }
    public interface ISortableDirectedAdjacencyListGraph<TVertex, TEdge> : IDirectedAdjacencyListGraph<TVertex, TEdge>, ISortableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TEdge> SortOutEdges(TVertex v, System.Collections.Generic.IComparer<TEdge> comp);
    }
    /// <summary>
    /// Sorts the graph's full edge list with a caller-supplied comparer.
    /// </summary>
    public interface ISortableEdgeListGraph<TVertex, TEdge> : IEdgeListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TEdge> SortEdges(System.Collections.Generic.IComparer<TEdge> comp);
    }
    /// <summary>
    /// Undirected counterpart of the sortable adjacency interfaces, sorting UEdges.
    /// </summary>
    public interface ISortableUndirectedAdjacencyListGraph<TVertex, TEdge> : IUndirectedAdjacencyListGraph<TVertex, TEdge>, ISortableAdjacencyListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TEdge> SortUEdges(TVertex v, System.Collections.Generic.IComparer<TEdge> comp);
    }
    /// <summary>
    /// Vertex counterpart of SortEdges.
    /// </summary>
    public interface ISortableVertexListGraph<TVertex, TEdge> : IVertexListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        System.Collections.Generic.IEnumerable<TVertex> SortVertices(System.Collections.Generic.IComparer<TVertex> comp);
    }
    /// <summary>
    /// Undirected adjacency members: degree, emptiness test and edge sequences for one vertex or a
    /// given pair.
    /// </summary>
    public interface IUndirectedAdjacencyListGraph<TVertex, TEdge> : IAdjacencyListGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int UDegree(TVertex v);
        bool IsUEdgesEmpty(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> UEdges(TVertex v);
        System.Collections.Generic.IEnumerable<TEdge> UEdges(TVertex u, TVertex v);
    }
    public interface IVertexFactory<TVertex> {
        TVertex CreateVertex();
    }
    /// <summary>
    /// Vertex enumeration contract. As with edges, VertexCount and IsVerticesEmpty are separate
    /// members.
    /// </summary>
    public interface IVertexListGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        int VertexCount { get; }
        bool IsVerticesEmpty { get; }
        System.Collections.Generic.IEnumerable<TVertex> Vertices { get; }
        bool ContainsVertex(TVertex v);
    }
    /// <summary>
    /// Vertex additions and removals follow the edge pattern: bool for one vertex, int for a batch.
    /// </summary>
    public interface IVertexMutableGraph<TVertex, TEdge> : IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        bool AddVertex(TVertex v);
        int AddVertices(System.Collections.Generic.IEnumerable<TVertex> vertices);
        bool RemoveVertex(TVertex v);
        int RemoveVertices(System.Collections.Generic.IEnumerable<TVertex> vertices);
    }
    /// <summary>
    /// Vertex counterpart of IEdgeObservableGraph.
    /// </summary>
    public interface IVertexObservableGraph<TVertex, TEdge> : IVertexMutableGraph<TVertex, TEdge>, IGraph<TVertex, TEdge> where TEdge : IEdge<TVertex> {
        event VertexAction<TVertex> VertexAdded;
        event VertexAction<TVertex> VertexRemoved;
    }
}
namespace i2.Notebook.NuGraphJ.Graphs.Serialization {
    /// <summary>
    /// Value types for serialized properties. DateTime is the only member with no match in
    /// SgfAttributeType, so a conversion between the two enums has to handle it apart.
    /// </summary>
    public enum PropertyType { Double, Int, Bool, String, DateTime }
}
namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf {
    /// <summary>
    /// Attribute types of the Sgf format. Member names differ from PropertyType (Integer against
    /// Int, Boolean against Bool), so the two cannot be mapped by name.
    /// </summary>
    public enum SgfAttributeType { Double, Integer, Boolean, String }
}
namespace i2.Notebook.NuGraphJ.Layout {
    public enum VertexType { Icon, Box }
}
namespace i2.Notebook.NuGraphJ.Layout.Algorithms {
    /// <summary>
    /// Layout algorithm that also reports progress: each iteration-ended observer receives the
    /// Layout being built.
    /// </summary>
    public interface IAnimatedLayoutAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Layout.Algorithms.ILayoutAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Algorithms.IGraphAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        void AddIterationEndedObserver(LayoutAction<TVertex, TEdge> action);
        void RemoveIterationEndedObserver(LayoutAction<TVertex, TEdge> action);
    }
    /// <summary>
    /// TGraph must implement both IVertexListGraph and IEdgeListGraph, so a layout can enumerate
    /// vertices and edges. VisitedLayout gives read access to the result.
    /// </summary>
    public interface ILayoutAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Algorithms.IGraphAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        Layout<TVertex, TEdge> VisitedLayout { get; }
    }
    public delegate void LayoutAction<TVertex, TEdge>(Layout<TVertex, TEdge> layout) where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>;
}
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component {
    /// <summary>
    /// Styles for laying out singleton components.
    /// </summary>
    public enum SingletonLayoutEnum { Standard, Border, Baseline }
}
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
    /// <summary>
    /// Builds a mapping for a given width; the constraint ensures the result is an
    /// IComponentMapping.
    /// </summary>
    public delegate TMapping FixedWidthMapping<TMapping>(double width) where TMapping : IComponentMapping;
    /// <summary>
    /// Size of one component before placement.
    /// </summary>
    public interface IComponentInfo {
        double Width { get; }
        double Height { get; }
    }
    public interface IComponentMapper<TMapping> where TMapping : IComponentMapping {
        /// <summary>
        /// Takes the sizes of all components in one call and returns a single mapping that holds
        /// their placement.
        /// </summary>
        TMapping Mapping(System.Collections.Generic.IEnumerable<IComponentInfo> compInfos);
    }
    public interface IComponentMapping {
        double Width { get; }
        double Height { get; }
        double Area { get; }
        /// <summary>
        /// Width divided by Height, for example a 200 by 100 mapping has an AspectRatio of 2.
        /// </summary>
        double AspectRatio { get; }
        /// <summary>
        /// MappedComponents returns a concrete List, so callers can change it directly as well as
        /// through AddMappedComponent.
        /// </summary>
        System.Collections.Generic.List<IMappedComponentInfo> MappedComponents { get; }
        void AddMappedComponent(IMappedComponentInfo mappedComponent);
    }
    /// <summary>
    /// The class constraint means a mapping made here is always a reference type.
    /// </summary>
    public interface IComponentMappingFactory<TMapping> where TMapping : class, IComponentMapping {
        TMapping CreateMapping();
    }
    /// <summary>
    /// Pairs a component's size info with its placed X and Y.
    /// </summary>
    public interface IMappedComponentInfo {
        double X { get; }
        double Y { get; }
        IComponentInfo ComponentInfo { get; }
    }
}
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {
    /// <summary>
    /// The two delegates differ only in cell type, NBodyForceCell against NBodyForceCell2D, so a
    /// handler written for one cannot be passed where the other is expected.
    /// </summary>
    public delegate void ItemCellAction(ForceItem item, NBodyForceCell cell);
    public delegate void ItemQTNodeAction(ForceItem item, NBodyForceCell2D cell);
}
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree {
    public enum AlignmentInLevelEnum { Origin, Center, TowardsRoot, AwayFromRoot }
    /// <summary>
    /// Tree-layout settings. LevelSeparation is asked per level index and NodeSeparation per pair
    /// of nodes, so spacing can vary through the tree.
    /// </summary>
    public interface IConfiguration<TNode> {
        RootLocationEnum RootLocation { get; }
        AlignmentInLevelEnum AlignmentInLevel { get; }
        bool NormaliseLayout { get; }
        double LevelSeparation(int nextLevel);
        double NodeSeparation(TNode node1, TNode node2);
    }
    /// <summary>
    /// Supplies each node's size and origin vector to the tree layout.
    /// </summary>
    public interface INodeExtent<TNode> {
        NgSize GetSize(TNode node);
        NgVector GetOrigin(TNode node);
    }
    /// <summary>
    /// Read-only rooted tree. GetChildrenReverse and the first- and last-child accessors let a
    /// layout walk children from either end without building a reversed copy.
    /// </summary>
    public interface IRootedTree<TNode> {
        TNode Root { get; }
        TNode GetParent(TNode node);
        bool IsLeaf(TNode node);
        bool IsChildOfParent(TNode node, TNode parentNode);
        System.Collections.Generic.IEnumerable<TNode> GetChildren(TNode parentNode);
        System.Collections.Generic.IEnumerable<TNode> GetChildrenReverse(TNode parentNode);
        TNode GetFirstChild(TNode parentNode);
        TNode GetLastChild(TNode parentNode);
    }
    /// <summary>
    /// Which side of the drawing the root is placed on.
    /// </summary>
    public enum RootLocationEnum { Top, Left, Bottom, Right }
}
namespace i2.Notebook.NuGraphJ.Layout.Compatibility {
    public enum GdpAngleLabel { Small, Flat, Large }
    /// <summary>
    /// GdpHierarchyOrientation matches LayoutOrientationEnum, and GdpLayerJustification matches
    /// LayerJustificationEnum, member for member and in the same order. Their numeric values
    /// therefore coincide, and a cast between them keeps its meaning only while both orders stay
    /// the same.
    /// </summary>
    public enum GdpHierarchyDirection { Downward, Upward }
    public enum GdpHierarchyOrientation { LeftToRight, TopToBottom, RightToLeft, BottomToTop }
    public enum GdpLayerJustification { Top, Middle, Bottom }
    /// <summary>
    /// Internal module contract. DoCommand is passed a free layer and a fixed direction, and
    /// Hierarchy exposes the GdpHierarchy the module works on.
    /// </summary>
    internal interface IGdpTwoLayerCrossMinModule {
        GdpHierarchy Hierarchy { get; }
        void DoCommand(GdpLayer FreeLayer, GdpHierarchyDirection FixedDir);
    }
}
namespace i2.Notebook.NuGraphJ.Layout.Controllers.Peacock {
    /// <summary>
    /// Layout styles for the Peacock controller.
    /// </summary>
    public enum PeacockStyleEnum { Classic, NeoClassic, Compact }
}
namespace i2.Notebook.NuGraphJ.Layout.Controllers.Rank {
    /// <summary>
    /// Ways of choosing roots for the Rank controller.
    /// </summary>
    public enum RootSelectionEnum { Automatic, Selection, Implicit }
}
namespace i2.Notebook.NuGraphJ.Layout.Enums {
    public enum LayerJustificationEnum { Top, Middle, Bottom }
    public enum LayoutOrientationEnum { LeftToRight, TopToBottom, RightToLeft, BottomToTop }
}
namespace i2.Notebook.NuGraphJ.Numerics.Netlib {
    /// <summary>
    /// Selects the Upper or Lower part of a symmetric matrix for the Netlib routines.
    /// </summary>
    public enum FtnSymMatrixUploEnum { Upper, Lower }
}
namespace i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack {
    /// <summary>
    /// Both delegates return void, so any result has to come back through the arrays passed in or
    /// through state the delegate captures. ARMatrixOP takes two separate arrays, while ARMatrixOP2
    /// takes two int positions and one shared workd array.
    /// </summary>
    public delegate void ARMatrixOP(int n, double[] x, double[] y);
    public delegate void ARMatrixOP2(int n, int ix, int iy, double[] workd);
}
namespace i2.Notebook.NuGraphJ.Sna.Centrality {
    /// <summary>
    /// Ways closeness centrality can treat unreachable vertices.
    /// </summary>
    public enum ClosenessUnreachability { Infinite, Ignore, Standard, Wasserman_Faust, Marcus_Moy_Coffman }
}
namespace i2.Notebook.NuGraphJ.Sna.Controllers {
    /// <summary>
    /// Normalization modes applied to centrality scores.
    /// </summary>
    public enum CentralityNormalization { None, Standard, Maximum, Sum }
}
