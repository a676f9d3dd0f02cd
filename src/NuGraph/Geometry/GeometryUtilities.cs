/*
 * Static helpers for 2D point geometry: ordering points by X then Y, a cross-product orientation
 * test, a convex hull built by ConvexHullAlgorithm, and the mean of a list of vertices. The
 * methods share no state.
 */
using i2.Notebook.NuGraph.Geometry.Algorithms;
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Geometry
{
    public static class GeometryUtilities
    {
        /// <summary>
        /// Compares two points lexicographically.
        /// </summary>
        public static int ComparePointsLexicographic(Point p1, Point p2)
        {
            int sign = 0;

            if (p1.X < p2.X)
            {
                sign = -1;
            }
            else if (p1.X > p2.X)
            {
                sign = 1;
            }
            else if (p1.Y < p2.Y)
            {
                sign = -1;
            }
            else if (p1.Y > p2.Y)
            {
                sign = 1;
            }

            // Zero only when both X and Y are equal.
            return sign;
        }
        
        public static int Orientation(Point p0, Point p1, Point p2)
        {
            // Sign of the cross product of (p1-p0) and (p2-p0); zero means collinear. Example:
            // p0=(0,0), p1=(1,0), p2=(0,1) gives 1*1-0*0, so 1.
            return Math.Sign((p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y));
        }

        public static List<Point> ConvexHull(List<Point> points)
        {
            ConvexHullAlgorithm hullAlgorithm = new ConvexHullAlgorithm(points);
            // Compute has to run before HullPoints is read.
            hullAlgorithm.Compute();
            return hullAlgorithm.HullPoints;
        }

        public static Point PolygonCentroid(List<Point> points)
        {
            Point point = new Point(0, 0);

            if (points.Count == 0)
            {
                // An empty list yields the origin.
                return point;
            }

            Point lowerLeftPoint = points[0];

            for (int i = 1; i < points.Count; i++)
            {
                Point p = points[i];
                // Offsets are summed from the first point, which adds nothing itself, so the loop
                // starts at 1 while the division still uses the full count. Example:
                // (0,0),(2,0),(2,2),(0,2) sums to (4,4), and dividing by 4 gives (1,1).
                point.X += p.X - lowerLeftPoint.X;
                point.Y += p.Y - lowerLeftPoint.Y;
            }

            point.X = point.X / points.Count + lowerLeftPoint.X;
            point.Y = point.Y / points.Count + lowerLeftPoint.Y;

            return point;
        }
    }
}
