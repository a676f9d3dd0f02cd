using System;
using i2.Notebook.NuGraph.Algorithms.Utilities.Arpack;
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
      var solver = new Dsaupd(4, 2, MultiplySmallMatrix);
      solver.Compute();

      Assert.Equal(0, solver.Info_Dsaupd);
      Assert.Equal(0, solver.Info_Dseupd);
      Assert.Equal(new[] { 3.0, 5.0 }, solver.D(), new ToleranceComparer());
      double h = Math.Sqrt(0.5);
      Assert.Equal(new[] { h, h, 0, 0 }, solver.Z(0), new ToleranceComparer());
      Assert.Equal(new[] { 0.0, 0, 1, 0 }, solver.Z(1), new ToleranceComparer());
    }

    [Fact]
    public void SymmetricSolverTakesTheEndOfTheSpectrumThatWhichNames()
    {
      var solver = new Dsaupd(4, 2, MultiplySmallMatrix);
      foreach (var (which, expected) in new[] {
        ("SA", new[] { -6.0, 1 }), ("LM", new[] { -6.0, 5 }), ("SM", new[] { 1.0, 3 }), ("BE", new[] { -6.0, 5 }) })
      {
        solver.Reset();
        solver.Which = which;
        solver.Compute();
        Assert.Equal(expected, solver.D(), new ToleranceComparer());
      }

      solver.Reset();
      solver.Which = "XY";
      var e = Assert.Throws<Dsaupd.DsaupdException>(() => solver.Compute());
      Assert.Equal("Arpack::Dsaupd returned info = -5", e.Message);
    }

    private sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
    {
      public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-9; }
      public int GetHashCode(double x) { return 0; }
    }
  }
}
