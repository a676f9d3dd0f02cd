using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Geometry.Algorithms;

namespace i2.Notebook.NuGraphJ.Geometry
{
    /// <summary>
    /// Provides an assortment of generic geometry utility functions for 2D points and rectangles.
    /// </summary>
    public static class GeometryUtilities
    {
        /// <summary>
        /// Returns the orientation of three points.
        /// </summary>
        /// <param name="p0">The p0.</param>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        /// <returns></returns>
        public static int Orientation(NgPoint p0, NgPoint p1, NgPoint p2)
        {
            // Sign of the cross product of p0->p1 and p0->p2: 1 for a counter-clockwise turn, -1
            // for clockwise, 0 for collinear. For (0,0),(1,0),(0,1) the value is 1.
            return Math.Sign(((p1.X - p0.X) * (p2.Y - p0.Y)) - ((p2.X - p0.X) * (p1.Y - p0.Y)));
        }

        /// <summary>
        /// Compute the convex hull for a list of NgPoints.
        /// </summary>
        /// <param name="points">The list of points to find the hull.</param>
        /// <returns>A list of convex hull points.</returns>
        public static List<NgPoint> ConvexHull(List<NgPoint> points)
        {
            ConvexHullAlgorithm algo = new ConvexHullAlgorithm(points);

            algo.Compute();

            return algo.HullPoints;
        }


        /// <summary>
        /// Centroid of a polygon
        /// </summary>
        /// <param name="points">List of NgPoints that constitute the polygon </param>
        /// <returns></returns>
        public static NgPoint PolygonCentroid(List<NgPoint> points)
        {
            // An empty list yields (0,0).
            NgPoint p = new NgPoint(0, 0);

            if (points.Count == 0)
            {
                return p;
            }

            // Summing offsets from the first point rather than raw coordinates keeps the sums
            // small when points sit far from the origin.
            NgPoint firstPoint = points[0];

            for (int i = 1; i < points.Count; i++)
            {
                NgPoint pp = points[i];

                p.X += (pp.X - firstPoint.X);
                p.Y += (pp.Y - firstPoint.Y);
            }

            // This is the mean of the vertices, not the area centroid; for (10,10),(12,10),(11,13)
            // the offsets sum to (3,3), giving (11,11).
            p.X = (p.X / points.Count) + firstPoint.X;
            p.Y = (p.Y / points.Count) + firstPoint.Y;

            return p;
        }


        /// <summary>
        /// Returns NgPoint constrained to be within rect.
        /// If p is outside rect, the nearest point in the perimeter of rect is returned.
        /// </summary>
        /// <param name="rect">NgRect that bounds the returned NgPoint</param>
        /// <param name="p">NgPoint that lies either within or outside the bounding rect</param>
        /// <returns>The nearest NgPoint that lies within rect</returns>
        public static NgPoint GetNearestPointInPerimeter(NgRect rect, NgPoint p)
        {
            double x = p.X;
            double y = p.Y;
            double left = rect.Left;
            double top = rect.Top;
            // Right and bottom come from Width and Height, so top is taken as the smaller Y.
            double right = left + rect.Width;
            double bottom = top + rect.Height;
            bool inside = true;

            if (x < left)
            {
                x = left;
                inside = false;
            }
            else if (x > right)
            {
                x = right;
                inside = false;
            }

            if (y < top)
            {
                y = top;
                inside = false;
            }
            else if (y > bottom)
            {
                y = bottom;
                inside = false;
            }

            // closest point is not in the perimeter so find it
            if (inside)
            {
                double t = Math.Abs(y - top);
                double b = Math.Abs(y - bottom);
                double l = Math.Abs(x - left);
                double r = Math.Abs(x - right);

                if (t <= b && t <= l && t <= r)
                {
                    y = top;
                }
                else if (b <= l && b <= r)
                {
                    y = bottom;
                }
                else if (l <= r)
                {
                    x = left;
                }
                else x = right;
            }

            return new NgPoint(x, y);
        }

        /// <summary>
        /// Finds the closest point to a and b for the intersection of two lines and/or segements.
        /// a and b are defined by two points on each line.
        /// </summary>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        /// <param name="q1">The q1.</param>
        /// <param name="q2">The q2.</param>
        /// <param name="linesIntersect">if set to <c>true</c> [lines intersect].</param>
        /// <param name="segmentsIntersect">if set to <c>true</c> [segments intersect].</param>
        /// <param name="intersection">The intersection.</param>
        /// <param name="close1">The close1.</param>
        /// <param name="close2">The close2.</param>
        public static void GetLineIntersection(NgPoint p1, NgPoint p2, NgPoint q1, NgPoint q2, out bool linesIntersect, out bool segmentsIntersect, out NgPoint intersection, out NgPoint close1, out NgPoint close2)
        {
            double dx1 = p2.X - p1.X;
            double dy1 = p2.Y - p1.Y;
            double dx2 = q2.X - q1.X;
            double dy2 = q2.Y - q1.Y;
            // denom is zero when the lines are parallel or a segment has zero length.
            double denom = (dy1 * dx2) - (dx1 * dy2);
            double a = (((p1.X - q1.X) * dy2) + ((q1.Y - p1.Y) * dx2)) / denom;

            // Division by a zero denom gives infinity only when the numerator is nonzero; for
            // collinear lines 0/0 gives NaN, so both cases are tested.
            if (double.IsInfinity(a) || double.IsNaN(a))
            {
                // lines are parallel
                linesIntersect = false;
                segmentsIntersect = false;
                intersection = new NgPoint(double.NaN, double.NaN);
                close1 = new NgPoint(double.NaN, double.NaN);
                close2 = new NgPoint(double.NaN, double.NaN);
                return;
            }

            linesIntersect = true;

            // a and b are the parameters along p1->p2 and q1->q2 where the lines meet; values in
            // 0..1 fall inside each segment.
            double b = (((q1.X - p1.X) * dy1) + ((p1.Y - q1.Y) * dx1)) / -denom;

            // The point where the lines meet 
            intersection = new NgPoint(p1.X + (dx1 * a), p1.Y + (dy1 * a));

            segmentsIntersect = ((a >= 0) && (a <= 1) && (b >= 0) && (b <= 1));

            // a and b are clamped separately, so close1 and close2 are endpoints or the crossing,
            // not always the true closest pair between the segments.
            if (a < 0)
            {
                a = 0;
            }
            else if (a > 1)
            {
                a = 1;
            }

            if (b < 0)
            {
                b = 0;
            }
            else if (b > 1)
            {
                b = 1;
            }

            close1 = new NgPoint(p1.X + (dx1 * a), p1.Y + (dy1 * a));
            close2 = new NgPoint(q1.X + (dx2 * b), q1.Y + (dy2 * b));
        }
    }
}
