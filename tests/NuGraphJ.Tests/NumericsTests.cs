using System;
using i2.Notebook.NuGraphJ.Numerics.Maths;
using i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer;
using Xunit;

namespace NuGraphJ.Tests
{
  public class NumericsTests
  {
    [Fact]
    public void MinimizersFindTheMinimumOfAParabola()
    {
      Func<double, double> f = x => (x - 2) * (x - 2) + 1;
      UnivariateMinimizer[] minimizers =
      {
        new BrentMinimizer(f, 1, 0, 5, 1e-6, 1e-6, 200),
        new GoldenSectionMinimizer(f, 1, 0, 5, 1e-6, 1e-6, 200),
        // QuadGolden never samples closer than 1e-6*|x| + 1e-10 to its best point, so its bracket
        // stops at about 4e-6 here and needs a looser tolerance; on a parabola its quadratic step
        // lands on the minimum, well inside 20 counted iterations.
        new QuadGoldenMinimizer(f, 1, 0, 5, 1e-5, 1e-5, 20),
      };
      foreach (var m in minimizers)
      {
        Assert.True(m.FindMinimum(), m.GetType().Name);
        Assert.Equal(2.0, m.x_minimum, 4);
        Assert.Equal(1.0, m.f_minimum, 6);
      }

      // Each counted iteration takes one step, so a search that cannot converge runs them all.
      int calls = 0;
      var quad = new QuadGoldenMinimizer(x => { calls++; return (x - 2) * (x - 2) + 1; }, 1, 0, 5, 1e-12, 1e-12, 6);
      calls = 0;
      Assert.False(quad.FindMinimum());
      Assert.Equal(6, quad.iteration_count);
      Assert.Equal(6, calls);
    }

    [Fact]
    public void LatticeSearchFindsTheMaximumOfAUnimodalFunction()
    {
      foreach (bool linear in new[] { false, true })
      {
        var search = new LatticeSearch(i => -(i - 37) * (i - 37), 0, 100, linear);
        double value;
        Assert.Equal(37, search.FindMaximum(out value));
        Assert.Equal(0.0, value);
      }
    }

    [Fact]
    public void SchrageRandomIsRepeatableAndInRange()
    {
      var a = new SchrageRandom(42);
      var b = new SchrageRandom(42);
      for (int i = 0; i < 100; i++)
      {
        int k = a.RandomInt(10);
        Assert.Equal(k, b.RandomInt(10));
        Assert.InRange(k, 1, 10);
        float f = a.RandomFloat();
        Assert.Equal(f, b.RandomFloat());
        Assert.InRange(f, 0f, 1f);
      }

      // Park and Miller's check of the minimal standard generator: from seed 1 the 10000th state
      // is 1043618065, and RandomInt(2^31 - 1) returns the state plus one.
      var check = new SchrageRandom(1);
      for (int i = 1; i < 10000; i++)
        check.RandomFloat();
      Assert.Equal(1043618066, check.RandomInt(int.MaxValue));

      // From seed 739806647 the next state is 2^31 - 2, the largest one.
      Assert.Equal(10, new SchrageRandom(739806647).RandomInt(10));
      Assert.True(new SchrageRandom(739806647).RandomFloat() < 1f);
    }
  }
}
