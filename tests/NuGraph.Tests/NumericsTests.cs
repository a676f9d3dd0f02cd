using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using i2.Notebook.NuGraph.Algorithms.Utilities.Arpack;
using i2.Notebook.NuGraph.Algorithms.Utilities.Maths;
using i2.Notebook.NuGraph.Algorithms.Utilities.Maths.UnivariateMinimizer;
using i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper;
using Xunit;

namespace NuGraph.Tests
{
  public class NumericsTests
  {
    [Fact]
    public void MinimizersFindTheMinimumOfAParabola()
    {
      UnivariateMinimizer[] minimizers =
      {
        new BrentMinimizer(x => (x - 2) * (x - 2) + 1, 1, 0, 5, 1e-6, 1e-6, 200),
        new GoldenSectionMinimizer(x => (x - 2) * (x - 2) + 1, 1, 0, 5, 1e-6, 1e-6, 200),
        // QuadGolden never samples closer than 1e-6*|x| + 1e-10 to its best point, so its bracket
        // stops at about 4e-6 here and needs a looser tolerance; on a parabola its quadratic step
        // lands on the minimum, well inside 20 counted iterations.
        new QuadGoldenMinimizer(x => (x - 2) * (x - 2) + 1, 1, 0, 5, 1e-5, 1e-5, 20),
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
    public void PowerMethodFindsTheDominantEigenpair()
    {
      // [[2,1],[1,2]] has eigenvalues 3 and 1; the dominant eigenvector is (1,1)/sqrt(2).
      var power = new PowerMethod(2, (n, x, y) => { y[0] = 2 * x[0] + x[1]; y[1] = x[0] + 2 * x[1]; });
      Assert.True(power.Compute());
      Assert.Equal(3.0, power.Lambda, 6);
      Assert.Equal(Math.Abs(power.GetEigenvector(0)), Math.Abs(power.GetEigenvector(1)), 5);
    }

    private sealed class Box : IComponentInfo
    {
      public Box(double w, double h) { Width = w; Height = h; }
      public double Width { get; }
      public double Height { get; }
    }

    [Fact]
    public void MappersPackRectanglesWithoutOverlap()
    {
      var boxes = new List<IComponentInfo> { new Box(4, 3), new Box(2, 2), new Box(5, 1), new Box(1, 6), new Box(3, 3) };
      var mappers = new IComponentMapper<ComponentMapping>[]
      {
        new MapperTileToRows<ComponentMapping>(1.0), new MapperHorizontalOnly<ComponentMapping>(),
        new MapperVerticalOnly<ComponentMapping>(),
      };
      foreach (var mapper in mappers)
        AssertNoOverlap(mapper.Mapping(boxes), boxes.Count);

      // A later box both wider and taller than all placed so far makes the growing rectangle grow.
      var smallFirst = new List<IComponentInfo> { new Box(1, 1), new Box(3, 3) };
      AssertNoOverlap(new MapperGrowingRectangle<ComponentMapping>(1.0).Mapping(smallFirst), smallFirst.Count);

      // A box wider than the fixed width widens the rows and gets a main row of its own.
      var wide = new List<IComponentInfo> { new Box(30, 10), new Box(120, 20), new Box(40, 15) };
      var task = Task.Run(() => new MapperFixedWidthTileToSubRows<ComponentMapping>(100, true).Mapping(wide));
      Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "the mapping never returned");
      AssertNoOverlap(task.Result, wide.Count);
      var placedWide = task.Result.MappedComponents.Single(c => c.ComponentInfo.Width == 120);
      foreach (var other in task.Result.MappedComponents.Where(c => c != placedWide))
        Assert.True(other.Y + other.ComponentInfo.Height <= placedWide.Y + 1e-9 || placedWide.Y + 20 <= other.Y + 1e-9);
    }

    private static void AssertNoOverlap(ComponentMapping mapping, int count)
    {
      var placed = mapping.MappedComponents;
      Assert.Equal(count, placed.Count);
      for (int i = 0; i < placed.Count; i++)
      {
        var a = placed[i];
        Assert.True(a.X >= -1e-9 && a.X + a.ComponentInfo.Width <= mapping.Width + 1e-9);
        Assert.True(a.Y >= -1e-9 && a.Y + a.ComponentInfo.Height <= mapping.Height + 1e-9);
        for (int j = i + 1; j < placed.Count; j++)
        {
          var b = placed[j];
          Assert.True(a.X + a.ComponentInfo.Width <= b.X + 1e-9 || b.X + b.ComponentInfo.Width <= a.X + 1e-9 ||
                      a.Y + a.ComponentInfo.Height <= b.Y + 1e-9 || b.Y + b.ComponentInfo.Height <= a.Y + 1e-9);
        }
      }
    }
  }
}
