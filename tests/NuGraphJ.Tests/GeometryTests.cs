using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Geometry;
using i2.Notebook.NuGraphJ.Geometry.Algorithms;
using Xunit;

namespace NuGraphJ.Tests
{
  public class GeometryTests
  {
    private static NgPoint P(double x, double y)
    {
      return new NgPoint(x, y);
    }

    [Fact]
    public void ConvexHullKeepsOnlyTheCorners()
    {
      // A 4 by 4 square with two points in its interior and two in the middle of its sides.
      var points = new List<NgPoint> { P(2, 2), P(4, 4), P(0, 2), P(1, 3), P(4, 0), P(0, 0), P(2, 0), P(0, 4) };
      List<NgPoint> hull = GeometryUtilities.ConvexHull(points);
      Assert.Equal(new[] { P(0, 0), P(4, 0), P(4, 4), P(0, 4), P(0, 0) }, hull);
    }

    [Fact]
    public void ConvexHullOfOnePointRepeatsItAndOfNoPointsThrows()
    {
      Assert.Equal(new[] { P(3, 5), P(3, 5) }, GeometryUtilities.ConvexHull(new List<NgPoint> { P(3, 5) }));
      Assert.Throws<ArgumentOutOfRangeException>(() => GeometryUtilities.ConvexHull(new List<NgPoint>()));
    }

    [Fact]
    public void BoundingRectangleOfARotatedRectangleGivesItsAngleAndCorners()
    {
      // A 4 by 2 rectangle turned by 30 degrees about the origin, given as its hull.
      double a = Math.PI / 6, c = Math.Cos(a), s = Math.Sin(a);
      var hull = new List<NgPoint> { P(0, 0), P(4 * c, 4 * s), P(4 * c - 2 * s, 4 * s + 2 * c), P(-2 * s, 2 * c) };
      var bra = new BoundingRectangleAlgorithm(hull);
      bra.Compute();

      Assert.Equal(-a, bra.RotationAngle, 9);
      Assert.Equal(0, bra.MinPoint.X, 9);
      Assert.Equal(0, bra.MinPoint.Y, 9);
      Assert.Equal(4, bra.MaxPoint.X, 9);
      Assert.Equal(2, bra.MaxPoint.Y, 9);

      // Turning the corners by RotationAngle, as the axial alignment layout does, lines the
      // rectangle up with the axes.
      NgMatrix m = NgMatrix.Identity;
      m.RotateAt(bra.RotationAngle, 0, 0);
      NgPoint[] expected = { P(0, 0), P(4, 0), P(4, 2), P(0, 2) };
      for (int i = 0; i < 4; i++)
      {
        NgPoint p = NgPoint.Multiply(hull[i], m);
        Assert.Equal(expected[i].X, p.X, 9);
        Assert.Equal(expected[i].Y, p.Y, 9);
      }
    }

    [Fact]
    public void BoundingRectangleOfAHullWithOneLeftmostPointIsMinimal()
    {
      // The leftmost column holds one point; the hull still comes back closed, so the calipers
      // try every edge, and the minimum lies along (5,-8)-(19,2) with twice the triangle's area.
      List<NgPoint> hull = GeometryUtilities.ConvexHull(new List<NgPoint> { P(5, -8), P(19, 2), P(15, 9) });
      Assert.Equal(4, hull.Count);
      Assert.Equal(hull[0], hull[3]);
      var bra = new BoundingRectangleAlgorithm(hull);
      bra.Compute();
      NgVector extent = NgPoint.Subtract(bra.MaxPoint, bra.MinPoint);
      Assert.Equal(138, extent.X * extent.Y, 0.138);

      // An open hull of an obtuse triangle: the minimum lies along its longest side (0,0)-(2,10),
      // the last edge the sweep meets, with twice the triangle's area.
      bra = new BoundingRectangleAlgorithm(new List<NgPoint> { P(0, 0), P(2, 10), P(-1, 5) });
      bra.Compute();
      extent = NgPoint.Subtract(bra.MaxPoint, bra.MinPoint);
      Assert.Equal(20, extent.X * extent.Y, 1e-9);
    }

    [Fact]
    public void RotateAtTurnsAboutTheGivenCentre()
    {
      NgMatrix m = NgMatrix.Identity;
      m.RotateAt(Math.PI / 2, 1, 1);
      NgPoint p = NgPoint.Multiply(P(2, 1), m);
      Assert.Equal(1, p.X, 12);
      Assert.Equal(2, p.Y, 12);
    }

    [Fact]
    public void RectangleUnionWithEmptyAndOffset()
    {
      NgRect box = NgRect.Empty;
      box.Union(new NgRect(1, 2, 3, 4));
      Assert.Equal(new[] { 1.0, 2, 4, 6 }, new[] { box.Left, box.Top, box.Right, box.Bottom });

      box.Union(NgRect.Empty);
      box.Union(new NgRect(P(-1, 5), new NgSize(1, 3)));
      Assert.Equal(new[] { -1.0, 2, 5, 6 }, new[] { box.Left, box.Top, box.Width, box.Height });

      box.Offset(new NgVector(1, -2));
      Assert.Equal(new[] { 0.0, 0, 5, 6 }, new[] { box.Left, box.Top, box.Right, box.Bottom });
    }

    [Fact]
    public void LineIntersectionAndNearestPerimeterPoint()
    {
      bool lines, segments;
      NgPoint x, close1, close2;
      GeometryUtilities.GetLineIntersection(P(0, 0), P(2, 2), P(0, 2), P(2, 0), out lines, out segments, out x, out close1, out close2);
      Assert.True(lines && segments);
      Assert.Equal(P(1, 1), x);

      // The segments do not reach each other, but their lines cross at (3, 3).
      GeometryUtilities.GetLineIntersection(P(0, 0), P(1, 1), P(0, 6), P(2, 4), out lines, out segments, out x, out close1, out close2);
      Assert.True(lines);
      Assert.False(segments);
      Assert.Equal(P(3, 3), x);
      Assert.Equal(P(1, 1), close1);
      Assert.Equal(P(2, 4), close2);

      GeometryUtilities.GetLineIntersection(P(0, 0), P(1, 0), P(0, 1), P(1, 1), out lines, out segments, out x, out close1, out close2);
      Assert.False(lines);

      var rect = new NgRect(0, 0, 10, 4);
      Assert.Equal(P(10, 4), GeometryUtilities.GetNearestPointInPerimeter(rect, P(12, 7)));
      Assert.Equal(P(3, 4), GeometryUtilities.GetNearestPointInPerimeter(rect, P(3, 3)));
      Assert.Equal(P(10, 2), GeometryUtilities.GetNearestPointInPerimeter(rect, P(9, 2)));
    }
  }
}
