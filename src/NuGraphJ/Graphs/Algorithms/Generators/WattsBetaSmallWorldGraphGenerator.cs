/*
 * Builds an undirected small-world graph on a ring where each vertex links forward to its next
 * semiDegree neighbours. With probability beta, each such link is redirected to a random vertex
 * that is not already a ring neighbour. InternalCompute visits every vertex and offset once, so
 * exactly n times semiDegree edges are added. IsLatticeEdge and EncodeEdgeIndex decide which
 * random targets are acceptable. Self-loops are always disabled in the base, and directed graphs
 * are rejected at compute time.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public sealed class WattsBetaSmallWorldGraphGenerator<TGraph, TVertex, TEdge>
    : GraphGeneratorAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private int vertexCount;
    private int semiDegree;
    private double beta;

    #region Constructors

    public WattsBetaSmallWorldGraphGenerator(
      TGraph g,
      int n,
      int semiDegree,
      double beta,
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd)
      : this(g, n, semiDegree, beta, allowParallelEdges, vertexFactory, edgeFactory, rnd, NgCancellationToken.None)
    {
    }

    public WattsBetaSmallWorldGraphGenerator(
      TGraph g,
      int n,
      int semiDegree,
      double beta,
      bool allowParallelEdges,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd,
      NgCancellationToken cancelToken)
      : base(g, false, allowParallelEdges, vertexFactory, edgeFactory, rnd, cancelToken)
    {
      // Requiring semiDegree between 1 and (n-1)/2 also forces n to be at least 3; for example,
      // n=10 allows up to 4.
      if (semiDegree < 1 || semiDegree > (n-1)/2)
        throw new ArgumentOutOfRangeException("degree");
      // beta must lie strictly between 0 and 1.
      if (beta <= 0 || beta >= 1)
        throw new ArgumentOutOfRangeException("beta");

      this.vertexCount = n;
      this.semiDegree = semiDegree;
      this.beta = beta;
    }

    #endregion // Constructors

    #region Protected Methods

    protected override void InternalCompute()
    {
      if (this.DirectedGraph)
        throw new NotImplementedException("Small-Worlds not implemented for directed graphs.");

      // Initialize.
      TGraph graph = this.VisitedGraph;
      graph.Clear();

      int n = this.VertexCount;
      long m = n;                               // n = number of vertices
      List<TVertex> vertices = this.GenerateVertices(n);

      int d = this.semiDegree;                  // d = minimum degree of each vertex

      // Only rewired edges are recorded here, keyed by unordered pair; the set is null when
      // parallel edges are allowed.
      Dictionary<long, long> edgeSet = this.AllowParallelEdges ? null : new Dictionary<long, long>();

      for (int i = 0; i < n; i++)
      {
        for (int j = 1; j <= d; j++)
        {
          // Offsets wrap around the ring: with n=10 and d=2, vertex 9 links to 0 and 1.
          int k = (i + j) % n;                  // k = lattice neighbour

          // Randomly rewire based on beta.
          double randomProbability = this.Random.NextDouble();
          if (randomProbability < this.Beta && HasRewireTarget(i, d, n, m, edgeSet))
          {
            int possibleRandomN;
            long e;
            while (true)
            {
              possibleRandomN = this.Random.Next(n);
              // Targets within ring distance d are redrawn, which also excludes i itself at
              // distance 0.
              if (IsLatticeEdge(i, possibleRandomN, d, n))
                continue;

              e = EncodeEdgeIndex(i, possibleRandomN, m);
              if (!this.AllowParallelEdges && edgeSet.ContainsKey(e))
                continue;
              else
                break;
            }
            
            k = possibleRandomN;
            if (edgeSet != null)
              edgeSet.Add(e, e);
          }

          TEdge edge = this.CreateEdge(vertices[i], vertices[k]);
          this.VisitedGraph.AddEdge(edge);
        }
      }
    }

    #endregion // Protected Methods

    #region Private Methods

    /// <summary>
    /// Puts the larger index first and returns v*N+w, which is unique per unordered pair of indices
    /// below N.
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

    private bool HasRewireTarget(int v, int d, int n, long m, Dictionary<long, long> edgeSet)
    {
      for (int w = 0; w < n; w++)
      {
        if (!IsLatticeEdge(v, w, d, n) && (edgeSet == null || !edgeSet.ContainsKey(EncodeEdgeIndex(v, w, m))))
          return true;
      }
      return false;
    }

    private bool IsLatticeEdge(int v, int w, int d, int n)
    {
      // Ring distance is the shorter of the direct and wrap-around gaps. Example: for v=0, w=8 and
      // n=10 the gaps are 8 and 2, so with d=2 the pair counts as a lattice edge.
      int a = Math.Abs(v - w);
      int b = n - a;
      bool isLatticeEdge = Math.Min(a, b) <= d;
      return isLatticeEdge;
    }

    #endregion // Private Methods

    #region Properties

    public int VertexCount
    {
      get { return this.vertexCount; }
    }

    public int SemiDegree
    {
      get { return this.semiDegree; }
    }

    public double Beta
    {
      get { return this.beta; }
    }

    #endregion // Properties
  }
}
