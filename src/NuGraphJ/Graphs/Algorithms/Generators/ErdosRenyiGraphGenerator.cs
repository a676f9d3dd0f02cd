/*
 * Produces a graph with a fixed number of vertices and exactly the requested number of edges.
 * Endpoint pairs are drawn uniformly at random, and any pair that the self-loop or parallel-edge
 * settings forbid is rejected and retried, so the loop ends only when the target count is reached.
 * For undirected graphs each pair is put in canonical order before it is keyed, so u-v and v-u
 * count as the same edge. Directed graphs keep both orientations distinct.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public sealed class ErdosRenyiGraphGenerator<TGraph, TVertex, TEdge>
    : GraphGeneratorAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private int vertexCount;
    private int edgeCount;

    #region Constructors

    /// <summary> Constructs a <c>ErdosRenyiGenerator</c>. </summary>
    /// <param name="g">the graph to store the generated graph in.</param>
    /// <param name="n">the number of vertices to generate.</param>
    /// <param name="m">the number of edges to generate.</param>
    /// <param name="allowSelfLoops"> true if self-loops to be added</param>
    /// <param name="allowParallelEdges"> true if parallel edges to be added</param>
    /// <param name="vertexFactory">the factory function to use when creating new vertices.</param>
    /// <param name="edgeFactory">the factory function to use when creating new edge.</param>
    /// <param name="rnd">the random number generation for creating processing.</param>
    public ErdosRenyiGraphGenerator(
      TGraph g,
      int n,
      int m,
      bool allowSelfLoops,
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd)
      : this(
      g, n, m, allowSelfLoops, allowParallelEdges, vertexFactory, edgeFactory, rnd, NgCancellationToken.None)
    {
    }

    /// <summary> Constructs a <c>ErdosRenyiGenerator</c>. </summary>
    /// <param name="g">the graph to store the generated graph in.</param>
    /// <param name="n">the number of vertices to generate.</param>
    /// <param name="m">the number of edges to generate.</param>
    /// <param name="vertexFactory">the factory function to use when creating new vertices.</param>
    /// <param name="edgeFactory">the factory function to use when creating new edge.</param>
    /// <param name="allowSelfLoops"> true if self-loops to be added</param>
    /// <param name="allowParallelEdges"> true if parallel edges to be added</param>
    /// <param name="rnd">the random number generation for creating processing.</param>
    public ErdosRenyiGraphGenerator(
      TGraph g,
      int n,
      int m,
      bool allowSelfLoops,
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd,
      NgCancellationToken cancelToken)
      : base(g, allowSelfLoops, allowParallelEdges, vertexFactory, edgeFactory, rnd, cancelToken)
    {
      // Only the vertex count is checked; an edge count of zero leaves the sampling loop unentered
      // and yields isolated vertices.
      if (n <= 0)
        throw new ArgumentOutOfRangeException("n");

      this.vertexCount = n;
      this.edgeCount = m;
    }

    #endregion // Constructors

    #region Protected Methods

    protected override void InternalCompute()
    {
      // Initialize.
      TGraph graph = this.VisitedGraph;
      graph.Clear();

      int n = this.VertexCount;
      long m = n;                               // n = number of vertices
      List<TVertex> vertices = this.GenerateVertices(n);

      int numEdgesToAdd = this.EdgeCount;
      int numAddedEdges = 0;

      // Without parallel edges, or with one vertex and no self-loops, the target cannot exceed
      // the number of distinct pairs.
      if (!this.AllowParallelEdges || (n == 1 && !this.AllowSelfLoops))
      {
        long maxEdges = this.DirectedGraph ? m * m : m * (m + 1) / 2;
        if (!this.AllowSelfLoops)
          maxEdges -= m;
        if (numEdgesToAdd > maxEdges)
          throw new InvalidOperationException("The requested number of edges exceeds the number of distinct vertex pairs.");
      }

      // The capacity equals the edge target because every accepted edge is recorded exactly once;
      // the set is null when parallel edges are allowed.
      Dictionary<long, TEdge> edgeSet = this.AllowParallelEdges ? null : new Dictionary<long, TEdge>(numEdgesToAdd);

      // Add random edges until we have the desired number of edges.
      while (numAddedEdges < numEdgesToAdd)
      {
        int v = this.Random.Next(n);
        int w = this.Random.Next(n);

        // A rejected draw continues without counting, so sampling repeats until enough edges pass
        // the filters.
        if (!this.AllowSelfLoops && v == w)
          continue;

        // Undirected pairs are stored with the larger index first so both draw orders map to one
        // key; for example, draws (2,5) and (5,2) both become (5,2).
        if (!this.DirectedGraph && w > v)
        {
          int vv = v;
          v = w;
          w = vv;
        }

        // The key v*n+w is unique per ordered pair because both indices are below n; for example,
        // n=10 and (5,2) give 52. m is long, so the product is computed in long.
        long e = v * m + w;
        if (!this.AllowParallelEdges && edgeSet.ContainsKey(e))
          continue;

        // Add edge if it does not already exists.        
        TEdge edge = this.CreateEdge(vertices[v], vertices[w]);
        this.VisitedGraph.AddEdge(edge);
        if (edgeSet != null)
          edgeSet.Add(e, edge);
        numAddedEdges++;
      }
    }

    #endregion // Protected Methods

    #region Properties

    public int VertexCount
    {
      get { return this.vertexCount; }
    }

    public int EdgeCount
    {
      get { return this.edgeCount; }
    }

    #endregion // Properties
  }
}
