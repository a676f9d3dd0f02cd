// Layout declarations split out of Graphs/NuGraph2.cs: they need the layout classes, which
// compile later, while the rest of NuGraph2.cs is needed by every graph class.
namespace i2.Notebook.NuGraphJ.Layout.Algorithms {
    /// <summary>
    /// Lets callers observe the layout after each iteration, for example to redraw an animation
    /// while the layout runs.
    /// </summary>
    public interface IAnimatedLayoutAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Layout.Algorithms.ILayoutAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Algorithms.IGraphAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        void AddIterationEndedObserver(LayoutAction<TVertex, TEdge> action);
        void RemoveIterationEndedObserver(LayoutAction<TVertex, TEdge> action);
    }
    public interface ILayoutAlgorithm<TGraph, TVertex, TEdge> : i2.Notebook.NuGraphJ.Graphs.Algorithms.IGraphAlgorithm<TGraph, TVertex, TEdge>, i2.Notebook.NuGraphJ.Computations.INgComputation where TGraph : i2.Notebook.NuGraphJ.Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgeListGraph<TVertex, TEdge> where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex> {
        Layout<TVertex, TEdge> VisitedLayout { get; }
    }
    public delegate void LayoutAction<TVertex, TEdge>(Layout<TVertex, TEdge> layout) where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge<TVertex>;
}
namespace i2.Notebook.NuGraphJ.Layout.Compatibility {
    internal interface IGdpTwoLayerCrossMinModule {
        GdpHierarchy Hierarchy { get; }
        /// <summary>
        /// Reorders FreeLayer against the neighbouring layer that lies in the FixedDir direction.
        /// </summary>
        void DoCommand(GdpLayer FreeLayer, GdpHierarchyDirection FixedDir);
    }
}
