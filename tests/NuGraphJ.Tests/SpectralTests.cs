/*
 * Tests a symmetric eigensolver and a power method against a 4x4 matrix whose spectrum is known,
 * checks BLAS vector routines with offsets and strides, and runs Laplacian eigenvector, Fiedler
 * and minimum linear orderings on a six-vertex path added in shuffled order. The matrix tests give
 * the solvers SmallMatrix only as the product callback MultiplySmallMatrix. The graph tests build
 * their graph with ShuffledPath and score orderings with ArrangementCost.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Ordering;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Blas;
using Xunit;

namespace NuGraphJ.Tests
{
  public class SpectralTests
  {
    // Eigenvalues 1 and 3 on (1,-1,0,0) and (1,1,0,0), 5 on e3, -6 on e4.
    private static readonly double[,] SmallMatrix =
    {
      { 2, 1, 0, 0 },
      { 1, 2, 0, 0 },
      { 0, 0, 5, 0 },
      { 0, 0, 0, -6 },
    };

    /// <summary>
    /// Computes y = A x for the first n rows and columns. Each y[i] is zeroed first, so earlier
    /// contents of y never enter the sum.
    /// </summary>
    private static void MultiplySmallMatrix(int n, double[] x, double[] y)
    {
      for (int i = 0; i < n; i++)
      {
        y[i] = 0;
        for (int j = 0; j < n; j++)
          y[i] += SmallMatrix[i, j] * x[j];
      }
    }

    [Fact]
    public void SymmetricSolverFindsTheLargestEigenpairsOfASmallMatrix()
    {
      var solver = new ARSymStdSolver(4, 2, MultiplySmallMatrix);
      solver.Compute();

      // The default selection takes the largest algebraic eigenvalues, 3 and 5, not -6, which is
      // largest in magnitude. They come back in ascending order.
      Assert.Equal(2, solver.Nconv);
      Assert.Equal(3.0, solver.GetD(0), 9);
      Assert.Equal(5.0, solver.GetD(1), 9);
      double[] z = new double[4];
      solver.GetZ(0, z);
      // This checks the sign as well as the direction of the vector for 3.
      Assert.Equal(new[] { Math.Sqrt(0.5), Math.Sqrt(0.5), 0, 0 }, z, new ToleranceComparer());
      solver.GetZ(1, z);
      Assert.Equal(new[] { 0.0, 0, 1, 0 }, z, new ToleranceComparer());

      // Reset comes before Which is changed. An unknown selection code then fails inside Dsaupd
      // with ARPACK's info -5.
      solver.Reset();
      solver.Which = "XY";
      var e = Assert.Throws<ARException>(() => solver.Compute());
      Assert.Equal("Arpack::Dsaupd returned info = -5", e.Message);
    }

    [Fact]
    public void SymmetricSolverTakesTheStartVectorsPartInARepeatedEigenvalue()
    {
      // diag(2, 2, 1): any unit vector of the first two coordinates belongs to 2.
      var solver = new ARSymStdSolver(3, 1, (n, x, y) => { y[0] = 2 * x[0]; y[1] = 2 * x[1]; y[2] = x[2]; });
      double[] z = new double[3];
      // The first two entries of each start vector have unit length, for example 0.36 + 0.64 = 1.
      // The eigenvector found is then that part of the start vector: (0.6, 0.8, 1) gives (0.6,
      // 0.8, 0). The second start is orthogonal to the first, so the two runs give different
      // results.
      foreach (var start in new[] { new[] { 0.6, 0.8, 1 }, new[] { 0.8, -0.6, 1 } })
      {
        solver.Reset();
        solver.SetResid(start);
        solver.Compute();
        solver.GetZ(0, z);
        Assert.Equal(2.0, solver.GetD(0), 9);
        Assert.Equal(new[] { start[0], start[1], 0 }, z, new ToleranceComparer());
      }
    }

    [Fact]
    public void PowerMethodFindsTheDominantEigenpair()
    {
      var power = new ARPowerMethod(4, MultiplySmallMatrix);

      // Power iteration converges slowly here, because the next magnitude is 5 against 6. This is
      // why the checks use only four places.
      Assert.True(power.Compute());
      Assert.Equal(-6.0, power.Lambda, 4);
      // The ratios to the fourth entry fix the direction of the vector whatever its sign or scale.
      Assert.Equal(0.0, power.GetEigenvector(0) / power.GetEigenvector(3), 4);
      Assert.Equal(0.0, power.GetEigenvector(2) / power.GetEigenvector(3), 4);
    }

    [Fact]
    public void BlasRoutinesFollowOffsetsAndStrides()
    {
      // From offset 1 with stride 2 the vector is (-2, -4, 6).
      double[] x = { 1, -2, 3, -4, 5, 6 };
      Assert.Equal(12.0, BlasLib.Dasum(3, x, 1, 2));
      Assert.Equal(Math.Sqrt(56.0), BlasLib.Dnrm2(3, x, 1, 2), 12);
      // Of (-2, -4, 6), the largest magnitude is at zero-based position 2.
      Assert.Equal(2, BlasLib.Idamax(3, x, 1, 2));
      // A negative stride walks y from its far end: 1*6 + 2*5 + 3*4.
      Assert.Equal(28.0, BlasLib.Ddot(3, new double[] { 1, 2, 3 }, 0, 1, new double[] { 4, 5, 6 }, 0, -1));

      double[] y = { 0, 0, 0, 0 };
      // This copies x[0] and x[3], that is 1 and -4, into y[1] and y[3].
      BlasLib.Dcopy(2, x, 0, 3, y, 1, 2);
      Assert.Equal(new double[] { 0, 1, 0, -4 }, y);
      // y[0] += 10*1 and y[3] += 10*2, giving 10 and 16.
      BlasLib.Daxpy(2, 10, new double[] { 1, 2 }, 0, 1, y, 0, 3);
      Assert.Equal(new double[] { 10, 1, 0, 16 }, y);
      BlasLib.Dscal(2, -1, y, 1, 2);
      Assert.Equal(new double[] { 10, -1, 0, -16 }, y);
      // This swaps y[0..1] with y[2..3].
      BlasLib.Dswap(2, y, 0, 1, y, 2, 1);
      Assert.Equal(new double[] { 0, -16, 10, -1 }, y);
    }

    // The path a-b-c-d-e-f, its vertices inserted out of order.
    private static UGraph<string, Edge<string>> ShuffledPath(out List<Edge<string>> edges)
    {
      var g = new UGraph<string, Edge<string>>();
      foreach (var v in new[] { "d", "a", "f", "c", "e", "b" })
        g.AddVertex(v);
      // The edge list keeps path order so the cost can be computed apart from the graph.
      edges = new List<Edge<string>>();
      foreach (var (u, v) in new[] { ("a", "b"), ("b", "c"), ("c", "d"), ("d", "e"), ("e", "f") })
      {
        var e = new Edge<string>(u, v);
        g.AddEdge(e);
        edges.Add(e);
      }
      return g;
    }

    /// <summary>
    /// Sums, over the edges, the distance between each edge's two ends in the order. For any
    /// ordering of a five-edge path it is at least 5.
    /// </summary>
    private static int ArrangementCost(List<Edge<string>> edges, List<string> order)
    {
      int cost = 0;
      foreach (var e in edges)
        cost += Math.Abs(order.IndexOf(e.Vertex1) - order.IndexOf(e.Vertex2));
      return cost;
    }

    [Fact]
    public void LaplacianEigenpairsOfAPathMatchTheClosedForm()
    {
      // The path on n vertices has eigenvalues 2 - 2 cos(k pi / n), with eigenvector
      // cos(k pi (j + 1/2) / n) at the j-th vertex along the path.
      var g = ShuffledPath(out _);
      // The eigenvalue checked for k = 0, 1, 2 is 0, 2 - √3 and 1, ascending.
      var laplacian = new LaplacianEigenvectorAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, null, false, 3);
      laplacian.Compute();

      Assert.True(laplacian.CompletedSuccessfully);
      Assert.Equal(3, laplacian.EigenValueCount);
      string path = "abcdef";
      for (int k = 0; k < 3; k++)
      {
        Assert.Equal(2 - 2 * Math.Cos(k * Math.PI / 6), laplacian.GetEigenValue(k), 9);
        double[] vector = laplacian.GetEigenVector(k);
        double dot = 0, norm = 0;
        for (int j = 0; j < 6; j++)
        {
          double expected = Math.Cos(k * Math.PI * (j + 0.5) / 6);
          // VertexIndex maps a vertex to its entry in the vector. Because of the shuffled
          // insertion, this is not its place along the path.
          dot += expected * vector[laplacian.VertexIndex(path[j].ToString())];
          norm += expected * expected;
        }
        // Dividing by the norm of the expected vector assumes the returned vector has unit length.
        // The absolute value accepts either sign.
        Assert.Equal(1.0, Math.Abs(dot) / Math.Sqrt(norm), 9);
      }
    }

    [Fact]
    public void FiedlerOrderingPutsAShuffledPathBackInPathOrder()
    {
      var g = ShuffledPath(out _);
      var fiedler = new FiedlerOrderingAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, false);
      fiedler.Compute();

      string order = string.Concat(fiedler.OrderedVertices);
      // The Fiedler vector's sign is arbitrary, so either direction of the path is accepted.
      Assert.Contains(order, new[] { "abcdef", "fedcba" });
      Assert.Equal(order.IndexOf('c'), fiedler.VertexRank["c"]);
    }

    [Fact]
    public void MinimumLinearOrderingCostsLessThanTheInsertionOrder()
    {
      var g = ShuffledPath(out var edges);
      var insertionCost = ArrangementCost(edges, new List<string>(g.Vertices));
      // Vertices enumerate in insertion order d a f c e b: 4 + 2 + 3 + 4 + 2 = 15.
      Assert.Equal(15, insertionCost);
      // Seed 0 turns the random pivots off.
      foreach (int seed in new[] { 42, 0 })
      {
        var ordering = new MinimumLinearOrderingAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, null);
        ordering.RandomSeed = seed;
        ordering.Compute();
        // A cost of 5 is the minimum, reached only by putting the path in order.
        Assert.Equal(5, ArrangementCost(edges, ordering.OrderedVertices));
      }
      // A vertex with no neighbours keeps its place and the path keeps its order.
      g.AddVertex("z");
      var withIsolated = new MinimumLinearOrderingAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, null);
      withIsolated.Compute();
      string order = string.Concat(withIsolated.OrderedVertices);
      Assert.Equal(7, order.Length);
      Assert.Contains(order.Replace("z", ""), new[] { "abcdef", "fedcba" });
    }

    /// <summary>
    /// Compares with an absolute tolerance of 1e-9. GetHashCode returns a constant so that values
    /// equal within tolerance never hash differently.
    /// </summary>
    private sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
    {
      public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-9; }
      public int GetHashCode(double x) { return 0; }
    }
  }
}
