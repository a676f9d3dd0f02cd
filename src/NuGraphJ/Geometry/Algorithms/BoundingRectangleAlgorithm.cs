/*
 * Finds the smallest-area rectangle, in any orientation, around a convex polygon given as hull
 * points in order, using rotating calipers. InternalCompute picks the hull points that are extreme
 * in x and y. It then repeatedly turns the four calipers by the smallest angle that lays one of
 * them flat on a hull edge, measures the box at each step and keeps the smallest. After Compute,
 * results are read as a rotation vector, matrix or angle, plus two corners expressed in the
 * rotated frame.
 */
namespace i2.Notebook.NuGraphJ.Geometry.Algorithms {
    using System;
    using System.Collections.Generic;
    using Computations;

    public class BoundingRectangleAlgorithm : GeometryAlgorithmBase {
        /// <summary>
        /// Must hold the hull in polygon order; edges run between consecutive points and wrap from
        /// the last point to the first.
        /// </summary>
        private List<NgPoint> _hullPoints; // convex hull points
        private int _hullCount;

        /// <summary>
        /// A struct, so assigning _currentBox to _bestBox copies it, and later changes to the
        /// current box leave the best one as it was.
        /// </summary>
        private struct BoxStruct { // rectangle of smallest size in current orientation
            public NgPoint MinPoint, MaxPoint; // corners of the rectangle
            /// <summary>
            /// Unit direction of the bottom side as (cos, sin) of its angle; the other sides are
            /// this direction turned by multiples of 90 degrees.
            /// </summary>
            public NgVector Rotation; // angle to baseline
        };

        private BoxStruct _currentBox;
        private BoxStruct _bestBox;

        // hull point indices for each side
        private int _top;
        /// <summary>
        /// Together with _top, these are the indices of the hull points the four calipers rest on,
        /// carried from one rotation step to the next.
        /// </summary>
        private int _bottom;
        private int _left;
        private int _right;

        /// <summary>
        /// Constructor used when no cancellation is required
        /// </summary>
        /// <param name="hull">A list of points that forms a convex hull of a shape.</param>
        public BoundingRectangleAlgorithm(List<NgPoint> hull) : this(hull, NgCancellationToken.None) {
        }

        /// <summary>
        /// Constructor used when cancellation is available
        /// </summary>
        /// <param name="hull">A list of points that forms a convex hull of a shape.</param>
        /// <param name="cancelToken">Cancellation token.</param>
        public BoundingRectangleAlgorithm(List<NgPoint> hull, NgCancellationToken cancelToken) : base(cancelToken) {
            _hullPoints = hull;
            _hullCount = hull.Count;
            _left = _right = 0;
            _top = _bottom = 0;
            _currentBox = new BoxStruct();
            _bestBox = _currentBox;
        }
        
        /// <summary>
        /// Returns an angle of bounding rectangle (in radians)
        /// </summary>
        public double RotationAngle {
            get {
                NgMatrix m = RotationMatrix;
                double result = Math.Atan2(m.M12, m.M11);
                return result;
            }
        }

        /// <summary>
        /// Returns a rotational vector to the bounding rectangle
        /// </summary>
        public NgVector RotationVector {
            get { return _bestBox.Rotation; }
        }

        /// <summary>
        /// Returns a rotational matrix to the bounding rectangle
        /// </summary>
        public NgMatrix RotationMatrix {
            get {
                NgVector v = _bestBox.Rotation;
                NgMatrix m = new NgMatrix(v.X, -v.Y, v.Y, v.X, 0, 0);
                return m;
            }
        }

        /// <summary>
        /// Returns the minimum corner of the bounding rectangle, in rotated coordinates
        /// </summary>
        public NgPoint MinPoint { 
            get {
                return _bestBox.MinPoint;
            }
        }

        /// <summary>
        /// Returns the maximum corner of the bounding rectangle, in rotated coordinates
        /// </summary>
        public NgPoint MaxPoint { 
            get {
                return _bestBox.MaxPoint;
            }
        }

        /// <summary>
        /// Finds the bounding rectangle of smallest area using rotating calipers
        /// </summary>
        protected override void InternalCompute() {
            GetInitialExtrema();                  // find hull points for resting edge
            _currentBox.Rotation.Reset(1, 0);     // initial angle is 0°

            double bestSize = ComputeCurrentSize();
            _bestBox = _currentBox;               // initialize best one

            // Each step lays a caliper on a further hull edge, so hullCount steps bound the
            // sweep.
            for (int i = 0; i < _hullCount; i++) {
                RotateSmallestAngle();
                // Once the cosine reaches 0 the box has turned 90 degrees, and every later
                // orientation repeats one already tried with its sides swapped.
                if (_currentBox.Rotation.X <= 0 /*cos*/) {
                    return;          // complete
                }
                double currentSize = ComputeCurrentSize();
                if (currentSize < bestSize) {
                    bestSize = currentSize;
                    _bestBox = _currentBox;
                }
            }
        }

        /// <summary>
        /// Turns a vector 90 degrees counter-clockwise, so (1,0) becomes (0,1).
        /// </summary>
        private NgVector RotateLeft(NgVector v) {
            return new NgVector(-v.Y, v.X);
        }

        private NgVector GetEdge(int i) {
            return NgPoint.Subtract(_hullPoints[(i+1) % _hullCount], _hullPoints[i]);
        }

        private NgVector GetNormalisedEdge(int i) {
            return NgVector.Normalize(GetEdge(i));
        }

        /// <summary>
        /// Rotating calipers algorithm step
        /// </summary>
        private void RotateSmallestAngle() {
            double bestP, p1, p2, p3, p4;
            const double ANGLE_LIMIT = 0.9999;
            // The calipers point along the bottom direction and along that direction turned 90,
            // 180 and 270 degrees. Each while loop first steps its index past edges already lying
            // along its caliper (a dot product of unit vectors of at least 0.9999). The value left
            // behind is then the cosine of the angle to the next edge ahead.
            NgVector ai = _currentBox.Rotation;
            while ((p3 = NgVector.Multiply(ai, GetNormalisedEdge(_bottom))) >= ANGLE_LIMIT) {
                _bottom = (_bottom + 1) % _hullCount;
            }
            
            ai = RotateLeft(ai);
            while ((p1 = NgVector.Multiply(ai, GetNormalisedEdge(_right))) >= ANGLE_LIMIT) {
                _right = (_right + 1) % _hullCount;
            }

            ai = RotateLeft(ai);
            while ((p2 = NgVector.Multiply(ai, GetNormalisedEdge(_top))) >= ANGLE_LIMIT) {
                _top = (_top + 1) % _hullCount;
            }

            ai = RotateLeft(ai);
            while ((p4 = NgVector.Multiply(ai, GetNormalisedEdge(_left))) >= ANGLE_LIMIT) {
                _left = (_left + 1) % _hullCount;
            }

            const int BOTTOM_SIDE = 0, RIGHT_SIDE = 1, TOP_SIDE = 2, LEFT_SIDE = 3;
            // The largest cosine means the smallest turn; ties go to bottom, then right, top and
            // left, because each test uses a strict comparison.
            int bestIndex = BOTTOM_SIDE;
            bestP = p3;

            if (p1 > bestP) {
                bestIndex = RIGHT_SIDE;
                bestP = p1;
            }
            if (p2 > bestP) {
                bestIndex = TOP_SIDE;
                bestP = p2;
            }
            if (p4 > bestP) {
                bestIndex = LEFT_SIDE;
                bestP = p4;
            }
            switch (bestIndex) {
            // The chosen edge gives the new direction of its own side, which is turned back into
            // the bottom side's frame: right undoes one 90-degree turn with (y, -x), top negates,
            // and left applies (-y, x).
            case BOTTOM_SIDE:
                ai = GetNormalisedEdge(_bottom);
                _currentBox.Rotation.Reset(ai.X, ai.Y);
                return;
            case RIGHT_SIDE:
                ai = GetNormalisedEdge(_right);
                _currentBox.Rotation.Reset(ai.Y, -ai.X);
                return;
            case TOP_SIDE:
                ai = GetNormalisedEdge(_top);
                _currentBox.Rotation.Reset(-ai.X, -ai.Y);
                return;
            case LEFT_SIDE:
                ai = GetNormalisedEdge(_left);
                _currentBox.Rotation.Reset(-ai.Y, ai.X);
                return;
            }
        }

        /// <summary>
        /// called at the end of each rotation step
        /// constructs rotated rectangle, measures it and returns its size
        /// </summary>
        private double ComputeCurrentSize() {
            // Projects the extreme points onto the rotated axes with x' = x·cos + y·sin and y' =
            // -x·sin + y·cos: left and right give the x range, bottom and top the y range.
            // Example: the square hull (0,0),(2,0),(2,1),(0,1) at rotation (1,0) gives corners
            // (0,0) and (2,1), so the area is 2.
            NgVector ai = _currentBox.Rotation;
            NgPoint minPoint = _hullPoints[_left];
            NgPoint maxPoint = _hullPoints[_bottom];
            _currentBox.MinPoint.X = minPoint.X * ai.X + minPoint.Y * ai.Y;
            _currentBox.MinPoint.Y = -maxPoint.X * ai.Y + maxPoint.Y * ai.X;

            maxPoint = _hullPoints[_right];
            minPoint = _hullPoints[_top];
            _currentBox.MaxPoint.X = maxPoint.X * ai.X + maxPoint.Y * ai.Y;
            _currentBox.MaxPoint.Y = -minPoint.X * ai.Y + minPoint.Y * ai.X;

            double diffX = _currentBox.MaxPoint.X - _currentBox.MinPoint.X;
            double diffY = _currentBox.MaxPoint.Y - _currentBox.MinPoint.Y;

            return diffX * diffY;
        }
        
        private void GetInitialExtrema() {
            // On ties, left takes the lower of points with equal x and right the higher, while
            // bottom takes the one with larger x and top the one with smaller x. For the square
            // above this gives left 0, bottom 1, right 2 and top 3.
            _left = _right = _top = _bottom = 0;
            double x, y;
            for(int i=1; i<_hullCount; i++) {
                x = _hullPoints[i].X;
                y = _hullPoints[i].Y;

                if (x < _hullPoints[_left].X) {
                    _left = i;
                } else if (x > _hullPoints[_right].X) {
                    _right = i;
                } else if (x == _hullPoints[_left].X && y < _hullPoints[_left].Y) {
                    _left = i;
                } else if (x == _hullPoints[_right].X && y > _hullPoints[_right].Y) {
                    _right = i;
                }

                if (y < _hullPoints[_bottom].Y) {
                    _bottom = i;
                } else if (y > _hullPoints[_top].Y) {
                    _top = i;
                } else if (y == _hullPoints[_bottom].Y && x > _hullPoints[_bottom].X) {
                    _bottom = i;
                } else if (y == _hullPoints[_top].Y && x < _hullPoints[_top].X) {
                    _top = i;
                }
            }
        }
    }
}
