using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Geometry;
using i2.Notebook.NuGraphJ.Geometry.Comparers;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;

namespace i2.Notebook.NuGraphJ.Geometry.Algorithms
{
    /// <summary>
    /// Provides convex hull algorithm implementation.
    /// </summary>
    public class ConvexHullAlgorithm : GeometryAlgorithmBase
    {
        private List<NgPoint> _points;
        private List<NgPoint> _hullPoints;

        /// <summary>
        /// Gets the convex hull points.
        /// </summary>
        /// <value>The hull points.</value>
        public List<NgPoint> HullPoints
        {
            get
            {
                return _hullPoints;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvexHullAlgorithm"/> class.
        /// </summary>
        /// <param name="points">The points.</param>
        public ConvexHullAlgorithm(List<NgPoint> points) : this(points, NgCancellationToken.None)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConvexHullAlgorithm"/> class.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="cancelToken">The cancel token.</param>
        public ConvexHullAlgorithm(List<NgPoint> points, NgCancellationToken cancelToken) : base(cancelToken)
        {
            _points = points;
            _hullPoints = new List<NgPoint>();
        }

        /// <summary>
        /// Computes the convex hull
        /// </summary>
        protected override void InternalCompute()
        {
            _hullPoints = DoMonotoneChainConvexHull(_points);
        }

        /// <summary>
        /// Returns a new list of points as the convex hull for a given set of points. This implements Andrew's monotone chain convex hull algorithm.
        /// https://en.wikibooks.org/w/index.php?title=Algorithm_Implementation/Geometry/Convex_hull/Monotone_chain
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private List<NgPoint> DoMonotoneChainConvexHull(List<NgPoint> points)
        {
            int n = points.Count;
            // Sorting reorders the caller's list in place, so after Compute the input list is left
            // in x-then-y order.
            NgList.Sort(points, new ComparePointsLexicographic()); // sort the points lexicographically

            // Initialize the hull as an empty list.
            List<NgPoint> hull = new List<NgPoint>();
            List<NgPoint> H = hull;
            int bottomIndex = 0;
            // If every point shares the first X, the loop never breaks and topIndex stays n, so
            // the all-one-column branch below is not reached.
            int topIndex = n;
            int xindex = 0;
            double currentX;

            // find the last point that shares the smallest X coordinate
            for (xindex = 1; xindex < n; xindex++)
            {
                if (points[xindex].X != points[0].X)
                {
                    // topIndex is the last index in the leftmost column; with points
                    // (0,0),(0,5),(3,1) it becomes 1.
                    topIndex = xindex - 1;
                    break;
                }
            }

            // With a single point this holds (topIndex is 0 only when n is 1 here), giving the
            // point twice; with an empty list this indexes points[0] and throws.
            if (topIndex == (n - 1))
            {
                H.Add(points[bottomIndex]);
                if (points[topIndex].Y != points[bottomIndex].Y)
                {
                    H.Add(points[topIndex]);
                }
                // The first point is repeated so the returned hull is always closed.
                H.Add(points[bottomIndex]);
                return H;
            }

            bottomIndex = 0;
            // bottomIndex becomes the first index of the rightmost column, found by scanning back
            // from the end.
            currentX = points[n - 1].X;

            for (xindex = n - 2; xindex >= 0; xindex--)
            {

                if (points[xindex].X != currentX)
                {
                    bottomIndex = xindex + 1;
                    break;
                }
            }

            // The upper chain starts at the lowest point of the leftmost column.
            H.Add(points[0]);

            // Get a list of the convex hull points.
            for (int i = topIndex + 1; i <= bottomIndex; i++)
            {
                // Skip points that are not on the right of the line from the first point.
                if (i < bottomIndex && GeometryUtilities.Orientation(points[0], points[bottomIndex], points[i]) >= 0)
                {
                    continue;
                }

                // Remove points while we make right turns.
                while (H.Count > 1)
                {
                    int j = H.Count - 1;

                    // We haven't made a right turn.
                    int sign = GeometryUtilities.Orientation(H[j - 1], H[j], points[i]);
                    if (sign > 0) break;

                    // Points that make a non-left turn, including collinear ones, are dropped so
                    // the hull keeps only strict corners.
                    NgList.RemoveAt(H, j);
                }

                H.Add(points[i]);
            }

            // Add the last point if it is not already in the hull.
            if (bottomIndex != n - 1)
            {
                // The top of the rightmost column is added only when that column holds more than
                // one point.
                H.Add(points[n - 1]);
            }

            // Marks where the lower chain starts, so its pops never remove points from the upper
            // chain.
            int currHullCount = H.Count - 1;
            // Find the points on the bottom of the hull.
            for (int i = bottomIndex - 1; i >= topIndex; i--)
            {
                // Skip points that are not on the right of the line back to the first column.
                if (i > topIndex && GeometryUtilities.Orientation(points[n - 1], points[topIndex], points[i]) >= 0)
                {
                    continue;
                }

                // Remove points while we make right turns.
                while (H.Count - currHullCount > 1)
                {
                    int j = H.Count - 1;

                    // We haven't made a right turn.
                    int sign = GeometryUtilities.Orientation(H[j - 1], H[j], points[i]);
                    if (sign > 0) break;

                    NgList.RemoveAt(H, j);
                }

                // Reaching the starting point again closes the hull.
                if (points[i].X == H[0].X && points[i].Y == H[0].Y)
                {
                    H.Add(points[i]);
                    return H;
                }
                // Add this point to the hull.
                H.Add(points[i]);
            }

            // Close the hull with the first point.
            if (topIndex != 0)
            {
                // When the leftmost column has one point the loop above already added it as the
                // closing point, so it is added again only for a taller column.
                H.Add(points[0]);
            }

            // Return the hull.
            return H;

        }
    }
}
