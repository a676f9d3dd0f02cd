using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;

namespace i2.Notebook.NuGraphJ.Layout
{
	/// <summary>
	/// Helper for creating layouts for a graph.
	/// </summary>
	public static class LayoutUtilities
	{
    /// <summary>
    /// Creates a <c>Layout</c> object for the specified graph.
    /// </summary>
    /// <typeparam name="TGraph">The type of graph.</typeparam>
    /// <typeparam name="TVertex">The type of vertices.</typeparam>
    /// <typeparam name="TEdge">The type of edges.</typeparam>
    /// <param name="g">The graph.</param>
    /// <returns>A <c>Layout</c> object.</returns>
    public static Layout<TVertex,TEdge> CreateLayout<TGraph,TVertex,TEdge>(TGraph g)
        where TGraph : IVertexListGraph<TVertex,TEdge>, IEdgeListGraph<TVertex,TEdge>
        where TEdge : IEdge<TVertex>
    {
      // The layout covers the graph's vertices and edges as they are at this call.
      return new Layout<TVertex, TEdge>(g.Vertices, g.Edges);
    }
  }
}
