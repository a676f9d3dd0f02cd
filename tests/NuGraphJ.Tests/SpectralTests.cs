using System;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Blas;
using Xunit;

namespace NuGraphJ.Tests
{
  public class SpectralTests
  {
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
  }
}
