/*
 * Generates a graph in which every allowed vertex pair becomes an edge independently with
 * probability p, without testing each pair. It walks the candidate positions of the adjacency
 * matrix and jumps forward by geometrically distributed gaps. InternalCompute repeatedly asks
 * GetNextEdge for the next selected (row, column) position, starting just before (0,0), and stops
 * when the row runs past n. Undirected graphs, and directed graphs with DirectedAcyclicGraph set,
 * walk only the lower triangle including the diagonal. Each edge therefore points from a higher or
 * equal index to a lower one.
 */
using System;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public sealed class GilbertGraphGenerator<TGraph, TVertex, TEdge>
    : GraphGeneratorAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IMutableGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private int vertexCount;
    private double edgeConnectionProbability;
    /// <summary>
    /// The constructor sets this to false, and only the property can change it; it must be set
    /// before compute to take effect.
    /// </summary>
    private bool directedAcyclicGraph;

    #region Constructors

    /// <summary> Constructs a <c>GilbertGenerator</c>. </summary>
    /// <param name="g">the graph to store the generated graph in.</param>
    /// <param name="n">the number of vertices to generate.</param>
    /// <param name="p">the probability of whether an edge will be created between any pair of vertices.</param>
    /// <param name="allowSelfLoops"> true if self-loops to be added</param>
    /// <param name="vertexFactory">the factory function to use when creating new vertices.</param>
    /// <param name="edgeFactory">the factory function to use when creating new edge.</param>
    /// <param name="rnd">the random number generation for creating processing.</param>
    public GilbertGraphGenerator(
      TGraph g,
      int n,
      double p,
      bool allowSelfLoops,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd)
      : this(g, n, p, allowSelfLoops, vertexFactory, edgeFactory, rnd, NgCancellationToken.None)
    {
    }

    /// <summary> Constructs a <c>GilbertGenerator</c>. </summary>
    /// <param name="g">the graph to store the generated graph in.</param>
    /// <param name="n">the number of vertices to generate.</param>
    /// <param name="p">the probability of whether an edge will be created between any pair of vertices.</param>
    /// <param name="allowSelfLoops"> true if self-loops to be added</param>
    /// <param name="vertexFactory">the factory function to use when creating new vertices.</param>
    /// <param name="edgeFactory">the factory function to use when creating new edge.</param>
    /// <param name="rnd">the random number generation for creating processing.</param>
    public GilbertGraphGenerator(
      TGraph g,
      int n,
      double p,
      bool allowSelfLoops,
      VertexFactory<TVertex> vertexFactory,
      EdgeFactory<TVertex, TEdge> edgeFactory,
      Random rnd,
      NgCancellationToken cancelToken)
      : base(g, allowSelfLoops, false, vertexFactory, edgeFactory, rnd, cancelToken)
    {
      // The base call receives false for parallel edges because the walk visits each matrix
      // position at most once; p must be a probability in [0, 1].
      if (n <= 0)
        throw new ArgumentOutOfRangeException("n");
      if (p < 0 || p > 1)
        throw new ArgumentOutOfRangeException("p");

      this.vertexCount = n;
      this.edgeConnectionProbability = p;
      this.directedAcyclicGraph = false;
    }

    #endregion // Constructors

    #region Protected Methods

    protected override void InternalCompute()
    {
      // Initialize.
      TGraph graph = this.VisitedGraph;
      graph.Clear();

      int n = this.VertexCount;
      var vertices = this.GenerateVertices(n);

      int nextVertex, nextEdge;
      nextVertex = 0;
      // Starting at column -1 lets the first gap land on position (0,0) when that gap equals 1.
      nextEdge = -1;
      int edgesAdded = 0;

      // With p = 0 the waiting time would be infinite (the formula gives a negative gap), so no
      // edge is drawn at all.
      while (this.EdgeConnectionProbability > 0 && this.GetNextEdge(ref nextVertex, ref nextEdge, n))
      {
        TEdge e = this.CreateEdge(vertices[nextVertex], vertices[nextEdge]);
        this.VisitedGraph.AddEdge(e);
        edgesAdded++;
      }
    }

    #endregion // Protected Methods

    #region Private Methods

    private bool GetNextEdge(ref int v, ref int w, int n)
    {
      // In the lower triangle, row v has v+1 positions (columns 0..v); otherwise every row has n.
      bool useLowerTriangle = !this.DirectedGraph || this.DirectedAcyclicGraph;

      // When a self-loop is rejected, the walk goes on from the rejected position, so every other
      // position keeps probability p.
      do
      {
        w = w + this.WaitingTime();

        if (useLowerTriangle)
        {
          // Overflowing columns roll into the following rows; moving to row v+1 subtracts the
          // length of row v, which equals the new v. Example: from (0,-1), a gap of 2 gives w=1>0,
          // so v becomes 1 and w becomes 0, selecting edge (1,0).
          while (w > v && v < n)
          {
            v = v + 1;
            w = w - v;
          }
        }
        else
        {
          // Full-matrix rows all have length n, so each overflow subtracts n.
          while (w >= n && v < n)
          {
            v = v + 1;
            w = w - n;
          }
        }
      } while (v == w && !this.AllowSelfLoops);

      // Returns false once the walk passes the last row, which ends the compute loop.
      return v < n;
    }

    private int WaitingTime()
    {
      double q = Random.NextDouble();
      // Inverse-transform sampling of a geometric gap of at least 1. Example: with p=0.5 and
      // q=0.6, log(0.4)/log(0.5) is about 1.32, so k=2.
      int k = 1 + (int)Math.Floor(Math.Log(1 - q) / Math.Log(1 - EdgeConnectionProbability));
      return k;
    }

    #endregion // Private Methods

    #region Properties

    public int VertexCount
    {
      get { return this.vertexCount; }
    }

    public double EdgeConnectionProbability
    {
      get { return this.edgeConnectionProbability; }
    }

    public bool DirectedAcyclicGraph
    {
      get { return this.directedAcyclicGraph; }
      set { this.directedAcyclicGraph = value; }
    }

    #endregion // Properties

  }
}
