/*
 * Checks the eigen solvers and spectral orderings against answers known in closed form. The first
 * test hands Dsaupd a fixed 4 by 4 matrix as a multiply callback and checks the eigenpairs it
 * returns, then checks its error path. The other three tests all build the same shuffled
 * six-vertex path with ShuffledPath. On that path they check the Laplacian eigenpairs, the Fiedler
 * ordering and the minimum linear ordering. ArrangementCost scores an ordering by how far apart
 * the two ends of each edge sit in it.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph;
using i2.Notebook.NuGraph.Algorithms.Ordering;
using i2.Notebook.NuGraph.Algorithms.Utilities.Arpack;
using i2.Notebook.NuGraph.Representations;
using Xunit;

namespace NuGraph.Tests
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
    /// The solver calls this to form y = A x, with n as the size it passes in, 4 here.
    /// </summary>
    private static void MultiplySmallMatrix(int n, double[] x, double[] y)
    {
      for (int i = 0; i < n; i++)
      {
        // y is summed into, so each entry must start from zero; otherwise values left from the
        // solver's previous call would be added in.
        y[i] = 0;
        for (int j = 0; j < n; j++)
          y[i] += SmallMatrix[i, j] * x[j];
      }
    }

    [Fact]
    public void SymmetricSolverFindsTheLargestEigenpairsOfASmallMatrix()
    {
      // Asks for 2 of the 4 eigenpairs; the assertions expect 3 and 5 in ascending order, so -6,
      // the largest in magnitude, is not among those chosen.
      var solver = new Dsaupd(4, 2, MultiplySmallMatrix);
      solver.Compute();

      Assert.Equal(0, solver.Info_Dsaupd);
      Assert.Equal(0, solver.Info_Dseupd);
      Assert.Equal(new[] { 3.0, 5.0 }, solver.D(), new ToleranceComparer());
      double h = Math.Sqrt(0.5);
      // The expected vector has positive entries, so this also fixes the sign the solver returns,
      // within the comparer's 1e-9.
      Assert.Equal(new[] { h, h, 0, 0 }, solver.Z(0), new ToleranceComparer());
      Assert.Equal(new[] { 0.0, 0, 1, 0 }, solver.Z(1), new ToleranceComparer());

      // Reset comes before changing Which, so the failing run starts over instead of continuing
      // the finished one.
      solver.Reset();
      solver.Which = "XY";
      var e = Assert.Throws<Dsaupd.DsaupdException>(() => solver.Compute());
      Assert.Equal("Arpack::Dsaupd returned info = -5", e.Message);
    }

    // The path a-b-c-d-e-f, its vertices inserted out of order.
    private static UGraph<string, Edge<string>> ShuffledPath(out List<Edge<string>> edges)
    {
      var g = new UGraph<string, Edge<string>>();
      // With this insertion order g.Vertices reads d a f c e b, which scatters the path; the later
      // test turns this into a cost of 15.
      foreach (var v in new[] { "d", "a", "f", "c", "e", "b" })
        g.AddVertex(v);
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
    /// Sums, over the edges, the distance between the positions of their two ends. A path laid out
    /// in its own order scores 1 per edge, 5 in all. A vertex missing from order would count as
    /// position -1.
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
      // Asks for three eigenpairs. For k = 0, 1, 2 the closed form gives 0, 2 - sqrt(3) (about
      // 0.268) and 1.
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
          // Entries of the vector follow the algorithm's own vertex numbering, not the path, so
          // VertexIndex maps each path vertex to its slot.
          dot += expected * vector[laplacian.VertexIndex(path[j].ToString())];
          norm += expected * expected;
        }
        // |dot| / |expected| reaches 1 only when the vector has unit length and lies along the
        // closed form. The absolute value accepts either sign.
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
      // Either direction is accepted, since the sign of the Fiedler vector is not fixed.
      Assert.Contains(order, new[] { "abcdef", "fedcba" });
      Assert.Equal(order.IndexOf('c'), fiedler.VertexRank["c"]);
    }

    [Fact]
    public void MinimumLinearOrderingCostsLessThanTheInsertionOrder()
    {
      var g = ShuffledPath(out var edges);
      var insertionCost = ArrangementCost(edges, new List<string>(g.Vertices));
      // Positions d0 a1 f2 c3 e4 b5 give ab 4 + bc 2 + cd 3 + de 4 + ef 2 = 15.
      Assert.Equal(15, insertionCost);
      // Seed 0 turns the random pivots off.
      foreach (int seed in new[] { 42, 0 })
      {
        var ordering = new MinimumLinearOrderingAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, null);
        ordering.RandomSeed = seed;
        ordering.Compute();
        // 5 is the least any order can cost, one per edge, so only path order or its reverse
        // passes.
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
    /// Equality within an absolute 1e-9. The constant hash keeps hashing consistent with this loose
    /// Equals, since values that count as equal must hash alike.
    /// </summary>
    private sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
    {
      public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-9; }
      public int GetHashCode(double x) { return 0; }
    }
  }
}
