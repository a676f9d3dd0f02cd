using System;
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

      Assert.Equal(2, solver.Nconv);
      Assert.Equal(3.0, solver.GetD(0), 9);
      Assert.Equal(5.0, solver.GetD(1), 9);
      double[] z = new double[4];
      solver.GetZ(0, z);
      Assert.Equal(new[] { Math.Sqrt(0.5), Math.Sqrt(0.5), 0, 0 }, z, new ToleranceComparer());
      solver.GetZ(1, z);
      Assert.Equal(new[] { 0.0, 0, 1, 0 }, z, new ToleranceComparer());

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

      Assert.True(power.Compute());
      Assert.Equal(-6.0, power.Lambda, 4);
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
      Assert.Equal(2, BlasLib.Idamax(3, x, 1, 2));
      // A negative stride walks y from its far end: 1*6 + 2*5 + 3*4.
      Assert.Equal(28.0, BlasLib.Ddot(3, new double[] { 1, 2, 3 }, 0, 1, new double[] { 4, 5, 6 }, 0, -1));

      double[] y = { 0, 0, 0, 0 };
      BlasLib.Dcopy(2, x, 0, 3, y, 1, 2);
      Assert.Equal(new double[] { 0, 1, 0, -4 }, y);
      BlasLib.Daxpy(2, 10, new double[] { 1, 2 }, 0, 1, y, 0, 3);
      Assert.Equal(new double[] { 10, 1, 0, 16 }, y);
      BlasLib.Dscal(2, -1, y, 1, 2);
      Assert.Equal(new double[] { 10, -1, 0, -16 }, y);
      BlasLib.Dswap(2, y, 0, 1, y, 2, 1);
      Assert.Equal(new double[] { 0, -16, 10, -1 }, y);
    }

    private sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
    {
      public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-9; }
      public int GetHashCode(double x) { return 0; }
    }
  }
}
