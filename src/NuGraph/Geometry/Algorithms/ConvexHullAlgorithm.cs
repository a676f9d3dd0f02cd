using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Geometry.Algorithms
{
    /// <summary>
    /// Convex hull of a point set by Andrew's monotone chain. The hull lists its corners once each,
    /// counter-clockwise from the lowest of the leftmost points, without repeating the first point
    /// and without points lying in the middle of a hull side, as BoundingRectangleAlgorithm expects.
    /// </summary>
    public class ConvexHullAlgorithm
    {
        private List<Point> mPoints;
        private List<Point> mHullPoints;

        public ConvexHullAlgorithm(List<Point> points)
        {
            mPoints = points;
            mHullPoints = new List<Point>();
        }

        public List<Point> HullPoints
        {
            get { return mHullPoints; }
        }

        public void Compute()
        {
            // The caller's list is left in its order.
            List<Point> points = new List<Point>(mPoints);
            points.Sort(GeometryUtilities.ComparePointsLexicographic);

            List<Point> hull = new List<Point>();
            if (points.Count < 3)
            {
                // One point, or the two ends of a segment (once if both are the same point).
                foreach (Point p in points)
                    if (hull.Count == 0 || GeometryUtilities.ComparePointsLexicographic(hull[0], p) != 0)
                        hull.Add(p);
                mHullPoints = hull;
                return;
            }

            // Lower chain left to right, then upper chain right to left; each keeps only strict left
            // turns. The upper chain may not pop into the lower one.
            for (int i = 0; i < points.Count; i++)
                AddTurningLeft(hull, 1, points[i]);

            int lowerCount = hull.Count;
            for (int i = points.Count - 2; i >= 0; i--)
                AddTurningLeft(hull, lowerCount, points[i]);

            // The last point added is the first one again.
            hull.RemoveAt(hull.Count - 1);
            mHullPoints = hull;
        }

        private static void AddTurningLeft(List<Point> hull, int minCount, Point p)
        {
            while (hull.Count > minCount && GeometryUtilities.Orientation(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                hull.RemoveAt(hull.Count - 1);
            hull.Add(p);
        }
    }
}
