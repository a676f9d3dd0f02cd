/*
 * Builds an undirected preferential-attachment graph in which every vertex emits a fixed number of
 * edges. The far end of each edge is copied from an edge-end chosen uniformly among those already
 * written, so a vertex is picked in proportion to how many edge-ends it already holds.
 * InternalCompute first fills a flat endpoint array, then turns each consecutive pair into an
 * edge. Self-loops are filtered by the base-class flag, and duplicates are filtered through
 * EncodeEdgeIndex. Directed graphs are rejected at compute time.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public sealed class BarabasiAlbertGraphGenerator<TGraph, TVertex, TEdge>
    : GraphGeneratorAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private int vertexCount;
    private int minimumDegree;

    #region Constructors

    public BarabasiAlbertGraphGenerator(
      TGraph g,
      int n,
      int d,
      bool allowSelfLoops, 
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd)
      : this(
      g, n, d, allowSelfLoops, allowParallelEdges, vertexFactory, edgeFactory, rnd, NgCancellationToken.None)
    {
    }

    public BarabasiAlbertGraphGenerator(
      TGraph g,
      int n,
      int d,
      bool allowSelfLoops,
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd,
      NgCancellationToken cancelToken)
      : base(g, allowSelfLoops, allowParallelEdges, vertexFactory, edgeFactory, rnd, cancelToken)
    {
      // Each vertex contributes exactly d edge slots, so both n and d must be at least one.
      if (n <= 0)
        throw new ArgumentOutOfRangeException("n");
      if (d <= 0)
        throw new ArgumentOutOfRangeException("d");

      vertexCount = n;
      minimumDegree = d;
    }

    #endregion // Constructors

    #region Protected Methods

    protected override void InternalCompute()
    {
      if (this.DirectedGraph)
        throw new NotImplementedException("Barabasi Albert generator not implemented for directed graphs.");

      // Initialize.
      TGraph graph = this.VisitedGraph;
      graph.Clear();

      int n = this.VertexCount;
      long m = n;                               // n = number of vertices
      List<TVertex> vertices = this.GenerateVertices(n);

      int d = this.minimumDegree;                   // d = minimum degree of each vertex
      int L = n * d;                                // L = number of edge-ends
      int[] endPoints = new int[2 * L];             // endpoints of hypothetical random edges

      // Generate endpoints randomly.
      for (int v = 0; v < n; v++)
      {
        for (int j = 0; j < d; j++)
        {
          // Vertex v's j-th edge owns positions i and i+1, and w is drawn from every position
          // already written plus i itself. Example: for v=0 and j=0, i=0, so w must be 0 and the
          // first edge is the self-loop 0-0. Later draws land on vertices that hold more ends more
          // often.
          int i = 2 * (v * d + j);
          int k = i + 1;
          int w = this.Random.Next(k);
          endPoints[i] = v;                         // link i from v
          // endPoints[i] must be assigned before this read, because w may equal i and must then
          // yield v.
          endPoints[k] = endPoints[w];              // link i to node of linkEnd[k]
        }
      }

      int edgeCount = 0;
      // The set is null when parallel edges are allowed, so the ContainsKey call below runs only
      // when the set exists.
      Dictionary<long, TEdge> edgeSet = this.AllowParallelEdges ? null : new Dictionary<long, TEdge>(L);
      for (int i = 0; i < L; i++)
      {
        int k = 2 * i;
        int v = endPoints[k];
        int w = endPoints[k + 1];
        // Rejected pairs are dropped rather than redrawn, so the graph can hold fewer than L
        // edges.
        if (this.AllowSelfLoops || v != w)
        {
          long e = EncodeEdgeIndex(v, w, m);
          if (this.AllowParallelEdges || !edgeSet.ContainsKey(e))
          {
            TEdge edge = this.CreateEdge(vertices[v], vertices[w]);
            this.VisitedGraph.AddEdge(edge);
            if (edgeSet != null)
              edgeSet.Add(e, edge);
            edgeCount++;
          }
        }
      }
    }

    #endregion // Protected Methods

    #region Private Methods

    /// <summary>
    /// Puts the larger index first so both directions share one key. With N equal to the vertex
    /// count, v*N+w is unique for 0 &lt;= w &lt;= v &lt; N; for example, (3,7) with N=10 becomes
    /// 73. The int-by-long product is computed in long.
    /// </summary>
    private long EncodeEdgeIndex(int v, int w, long N)
    {
      if (w > v)
      {
        int i = v;
        v = w;
        w = i;
      }
      long edgeIndex = v * N + w;
      return edgeIndex;
    }

    #endregion // Private Methods

    #region Properties

    public int VertexCount
    {
      get { return this.vertexCount; }
    }

    public int MinimumDegree
    {
      get { return this.minimumDegree; }
    }

    #endregion // Properties
  }
}
