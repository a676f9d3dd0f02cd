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

    [Fact]
    public void BoundingRectangleMeasuresEveryHullSide()
    {
      // A thin triangle whose long side is at 80 degrees: the start direction lies along no side.
      var triangle = new List<Point> { new Point(0, 0), new Point(1.7365, 9.8481), new Point(1.8530, 4.7504) };
      Assert.Equal(10, Area(GeometryUtilities.ConvexHull(triangle)), 0.01);
      // Random hulls against the brute force: a side of the minimum rectangle lies along a hull
      // edge. The calipers take edges within 0.9999 in cosine (about 0.8 degrees, modulo 90) of
      // each other, or of the x axis they start along, as one, so such hulls are left out.
      var random = new Random(7);
      for (int trial = 0; trial < 200; trial++)
      {
        var points = new List<Point>();
        for (int i = 0; i < 3 + trial % 6; i++)
          points.Add(new Point(random.NextDouble() * 10, random.NextDouble() * 10));
        List<Point> hull = GeometryUtilities.ConvexHull(points);
        var angles = new List<double> { 0 };
        double best = double.MaxValue;
        for (int i = 0; i < hull.Count; i++)
        {
          Vector u = hull[(i + 1) % hull.Count] - hull[i];
          u.Normalize();
          angles.Add((Math.Atan2(u.Y, u.X) * 180 / Math.PI + 360) % 90);
          double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
          foreach (Point p in hull)
          {
            double x = p.X * u.X + p.Y * u.Y, y = -p.X * u.Y + p.Y * u.X;
            minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
          }
          best = Math.Min(best, (maxX - minX) * (maxY - minY));
        }
        angles.Sort();
        angles.Add(angles[0] + 90);
        bool nearlyParallel = false;
        for (int i = 1; i < angles.Count; i++)
          nearlyParallel |= angles[i] - angles[i - 1] < 1;
        if (!nearlyParallel)
          Assert.Equal(best, Area(hull), 1e-6 * best);
      }
    }

    private static double Area(List<Point> hull)
    {
      var algorithm = new BoundingRectangleAlgorithm(hull);
      algorithm.Compute();
      Vector extent = algorithm.MaxPoint - algorithm.MinPoint;
      return extent.X * extent.Y;
    }
  }
}
