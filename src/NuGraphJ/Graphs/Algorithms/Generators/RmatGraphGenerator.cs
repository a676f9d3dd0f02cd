/*
 * Adapts RmatEngine to the graph generator framework. The constructor builds the engine from the
 * target graph's directedness and the edge rules. InternalCompute runs the engine, clears the
 * graph, creates the vertices and adds one edge per stored adjacency entry, from the row vertex to
 * the column vertex. All reported parameters are read back from the engine, so A-D reflect its
 * normalised values, which for undirected graphs also have B and C averaged.
 */
using System;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public sealed class RmatGraphGenerator<TGraph, TVertex, TEdge>
    : GraphGeneratorAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    #region Private state

    private readonly RmatEngine mEngine;

    #endregion

    #region Constructors

    public RmatGraphGenerator(
      TGraph g,
      int n,
      int m,
      double a,
      double b,
      double c,
      double d,
      bool allowSelfLoops,
      bool allowParallelEdges,
      bool bidirectionalEdges,
      bool permuteVertices,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd)
      : base(g, allowSelfLoops, allowParallelEdges, vertexFactory, edgeFactory, rnd, NgCancellationToken.None)
    {
      // Both counts must be positive; the four weights are passed on as given and normalised by
      // the engine.
      if (n <= 0)
        throw new ArgumentOutOfRangeException("n");
      if (m <= 0)
        throw new ArgumentOutOfRangeException("m");

      this.mEngine = new RmatEngine(n, m, a, b, c, d,
        g.IsDirected,
        allowSelfLoops, allowParallelEdges, bidirectionalEdges,
        permuteVertices, rnd);
    }

    #endregion // Constructors

    #region Protected methods

    protected override void InternalCompute()
    {
      // The engine generates before the graph is cleared, and its vertex indices map directly to
      // positions in the vertex list created below.
      this.mEngine.Generate();

      TGraph graph = this.VisitedGraph;
      graph.Clear();

      var vertices = this.GenerateVertices(this.VertexCount);
      for (int i = 0; i < this.VertexCount; i++)
      {
        // Rows are visited in order, so edges are added grouped by source index and sorted by
        // target within each row.
        foreach (int j in this.mEngine.AdjVertices(i))
        {
          TEdge e = this.CreateEdge(vertices[i], vertices[j]);
          this.VisitedGraph.AddEdge(e);
        }
      }
    }

    #endregion // Protected methods

    #region Properties

    public int VertexCount
    {
      get { return this.mEngine.VertexCount; }
    }

    public int EdgeCount
    {
      get { return this.mEngine.EdgeCount; }
    }

    public double A
    {
      get { return this.mEngine.A; }
    }

    public double B
    {
      get { return this.mEngine.B; }
    }

    public double C
    {
      get { return this.mEngine.C; }
    }

    public double D
    {
      get { return this.mEngine.D; }
    }

    public bool BidirectionalEdges
    {
      get { return this.mEngine.BidirectionalEdges; }
    }

    public bool PermuteVertices
    {
      get { return this.mEngine.PermuteVertices; }
    }

    public int Scale
    {
      get { return this.mEngine.Scale; }
    }

    #endregion // Properties
  }
}
