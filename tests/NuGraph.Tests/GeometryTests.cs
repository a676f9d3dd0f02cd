using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Geometry.Algorithms;
using Xunit;

namespace NuGraph.Tests
{
  public class GeometryTests
  {
    private static string Show(List<Point> points)
    {
      var parts = new List<string>();
      foreach (Point p in points)
        parts.Add("(" + p.X + "," + p.Y + ")");
      return string.Join(" ", parts);
    }

    [Fact]
    public void ConvexHullKeepsTheCornersCounterClockwise()
    {
      // A 4 by 2 box with an inner point, a point in the middle of the bottom side and a corner
      // given twice.
      var points = new List<Point>
      {
        new Point(4, 2), new Point(1, 1), new Point(0, 0), new Point(2, 0),
        new Point(4, 0), new Point(0, 2), new Point(4, 2),
      };
      List<Point> hull = GeometryUtilities.ConvexHull(points);
      Assert.Equal("(0,0) (4,0) (4,2) (0,2)", Show(hull));
      Assert.Equal(4, points[0].X); // the caller's list keeps its order
    }

    [Fact]
    public void ConvexHullOfDegeneratePointSets()
    {
      Assert.Empty(GeometryUtilities.ConvexHull(new List<Point>()));
      Assert.Equal("(3,1)", Show(GeometryUtilities.ConvexHull(new List<Point> { new Point(3, 1) })));
      // All points in one column, and all on a diagonal: only the two ends remain.
      var column = new List<Point> { new Point(0, 5), new Point(0, 1), new Point(0, 3) };
      Assert.Equal("(0,1) (0,5)", Show(GeometryUtilities.ConvexHull(column)));
      var diagonal = new List<Point> { new Point(2, 2), new Point(0, 0), new Point(1, 1) };
      Assert.Equal("(0,0) (2,2)", Show(GeometryUtilities.ConvexHull(diagonal)));
    }

    [Fact]
    public void BoundingRectangleOfATurnedBoxGivesTheTurnBack()
    {
      // A 4 by 2 box turned 30 degrees counter-clockwise about the origin, plus its centre.
      double a = Math.PI / 6, c = Math.Cos(a), s = Math.Sin(a);
      var points = new List<Point>();
      foreach (var q in new[] { new Point(0, 0), new Point(4, 0), new Point(4, 2), new Point(0, 2), new Point(2, 1) })
        points.Add(new Point(q.X * c - q.Y * s, q.X * s + q.Y * c));
      var algorithm = new BoundingRectangleAlgorithm(GeometryUtilities.ConvexHull(points));
      algorithm.Compute();
      Assert.Equal(-a, algorithm.RotationAngle, 9);
      Vector extent = algorithm.MaxPoint - algorithm.MinPoint;
      Assert.Equal(4, extent.X, 9);
      Assert.Equal(2, extent.Y, 9);
    }
  }
}
