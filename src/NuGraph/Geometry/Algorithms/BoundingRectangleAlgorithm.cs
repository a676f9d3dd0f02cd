/*
 * Finds the smallest-area rectangle, in any orientation, around a convex polygon given as hull
 * points in counter-clockwise order, using rotating calipers. Compute picks the hull points
 * that are extreme in x and y. It then repeatedly turns the four calipers by the smallest angle
 * that lays one of them flat on a hull edge, measures the box at each step and keeps the smallest.
 * After Compute, results are read as a rotation angle plus two corners expressed in the rotated
 * frame.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Geometry.Algorithms
{
    public class BoundingRectangleAlgorithm
    {
        /// <summary>
        /// Edges run between consecutive points and wrap from the last point to the first.
        /// </summary>
        private List<Point> mHullPoints;
        private int mHullCount;

        /// <summary>
        /// A struct, so assigning mCurrentBox to mBestBox copies it.
        /// </summary>
        private struct Box
        {
            public Point MinPoint, MaxPoint;
            /// <summary>
            /// Unit direction of the bottom side as (cos, sin) of its angle.
            /// </summary>
            public Vector Rotation;
        }

        private Box mCurrentBox;
        private Box mBestBox;

        // Indices of the hull points the four calipers rest on.
        private int mTop;
        private int mBottom;
        private int mLeft;
        private int mRight;

        public BoundingRectangleAlgorithm(List<Point> hull)
        {
            mHullPoints = hull;
            mHullCount = hull.Count;
            mCurrentBox = new Box();
            mBestBox = mCurrentBox;
        }

        /// <summary>
        /// The angle in radians, in [-pi, pi], by which the points must be rotated (counter-clockwise
        /// for a positive angle) to lay the bottom side of the rectangle along the X axis.
        /// </summary>
        public double RotationAngle
        {
            get { return Math.Atan2(-mBestBox.Rotation.Y, mBestBox.Rotation.X); }
        }

        /// <summary>
        /// The minimum corner of the rectangle, in rotated coordinates.
        /// </summary>
        public Point MinPoint
        {
            get { return mBestBox.MinPoint; }
        }

        /// <summary>
        /// The maximum corner of the rectangle, in rotated coordinates.
        /// </summary>
        public Point MaxPoint
        {
            get { return mBestBox.MaxPoint; }
        }

        public void Compute()
        {
            GetInitialExtrema();
            mCurrentBox.Rotation = new Vector(1, 0);

            double bestSize = ComputeCurrentSize();
            mBestBox = mCurrentBox;

            // Each step lays a caliper on a further hull edge, so one step per edge (hullCount
            // steps, the hull not being closed) bounds the sweep.
            for (int i = 0; i < mHullCount; i++)
            {
                RotateSmallestAngle();
                // Once the cosine reaches 0 the box has turned 90 degrees, and every later
                // orientation repeats one already tried with its sides swapped.
                if (mCurrentBox.Rotation.X <= 0)
                    return;

                double currentSize = ComputeCurrentSize();
                if (currentSize < bestSize)
                {
                    bestSize = currentSize;
                    mBestBox = mCurrentBox;
                }
            }
        }

        /// <summary>
        /// Turns a vector 90 degrees counter-clockwise, so (1,0) becomes (0,1).
        /// </summary>
        private static Vector RotateLeft(Vector v)
        {
            return new Vector(-v.Y, v.X);
        }

        private Vector GetNormalisedEdge(int i)
        {
            Vector edge = mHullPoints[(i + 1) % mHullCount] - mHullPoints[i];
            edge.Normalize();
            return edge;
        }

        /// <summary>
        /// One rotating calipers step.
        /// </summary>
        private void RotateSmallestAngle()
        {
            double bestP, p1, p2, p3, p4;
            const double ANGLE_LIMIT = 0.9999;
            // The calipers point along the bottom direction and along it turned 90, 180 and 270
            // degrees. Each loop first steps its index past edges already lying along its caliper;
            // the value left behind is the cosine of the angle to the next edge ahead.
            Vector ai = mCurrentBox.Rotation;
            while ((p3 = Vector.Multiply(ai, GetNormalisedEdge(mBottom))) >= ANGLE_LIMIT)
                mBottom = (mBottom + 1) % mHullCount;

            ai = RotateLeft(ai);
            while ((p1 = Vector.Multiply(ai, GetNormalisedEdge(mRight))) >= ANGLE_LIMIT)
                mRight = (mRight + 1) % mHullCount;

            ai = RotateLeft(ai);
            while ((p2 = Vector.Multiply(ai, GetNormalisedEdge(mTop))) >= ANGLE_LIMIT)
                mTop = (mTop + 1) % mHullCount;

            ai = RotateLeft(ai);
            while ((p4 = Vector.Multiply(ai, GetNormalisedEdge(mLeft))) >= ANGLE_LIMIT)
                mLeft = (mLeft + 1) % mHullCount;

            // The largest cosine means the smallest turn; ties go to bottom, then right, top, left.
            const int BOTTOM_SIDE = 0, RIGHT_SIDE = 1, TOP_SIDE = 2, LEFT_SIDE = 3;
            int bestIndex = BOTTOM_SIDE;
            bestP = p3;
            if (p1 > bestP)
            {
                bestIndex = RIGHT_SIDE;
                bestP = p1;
            }
            if (p2 > bestP)
            {
                bestIndex = TOP_SIDE;
                bestP = p2;
            }
            if (p4 > bestP)
            {
                bestIndex = LEFT_SIDE;
                bestP = p4;
            }

            // The chosen edge gives the new direction of its own side, turned back into the bottom
            // side's frame.
            switch (bestIndex)
            {
                case BOTTOM_SIDE:
                    ai = GetNormalisedEdge(mBottom);
                    mCurrentBox.Rotation = new Vector(ai.X, ai.Y);
                    break;
                case RIGHT_SIDE:
                    ai = GetNormalisedEdge(mRight);
                    mCurrentBox.Rotation = new Vector(ai.Y, -ai.X);
                    break;
                case TOP_SIDE:
                    ai = GetNormalisedEdge(mTop);
                    mCurrentBox.Rotation = new Vector(-ai.X, -ai.Y);
                    break;
                case LEFT_SIDE:
                    ai = GetNormalisedEdge(mLeft);
                    mCurrentBox.Rotation = new Vector(-ai.Y, ai.X);
                    break;
            }
        }

        /// <summary>
        /// Builds the box at the current rotation and returns its area.
        /// </summary>
        private double ComputeCurrentSize()
        {
            // Projects the extreme points onto the rotated axes with x' = x·cos + y·sin and
            // y' = -x·sin + y·cos: left and right give the x range, bottom and top the y range.
            Vector ai = mCurrentBox.Rotation;
            Point left = mHullPoints[mLeft];
            Point bottom = mHullPoints[mBottom];
            Point right = mHullPoints[mRight];
            Point top = mHullPoints[mTop];
            mCurrentBox.MinPoint = new Point(left.X * ai.X + left.Y * ai.Y, -bottom.X * ai.Y + bottom.Y * ai.X);
            mCurrentBox.MaxPoint = new Point(right.X * ai.X + right.Y * ai.Y, -top.X * ai.Y + top.Y * ai.X);

            double diffX = mCurrentBox.MaxPoint.X - mCurrentBox.MinPoint.X;
            double diffY = mCurrentBox.MaxPoint.Y - mCurrentBox.MinPoint.Y;
            return diffX * diffY;
        }

        private void GetInitialExtrema()
        {
            // On ties, left takes the lower of points with equal x and right the higher, while
            // bottom takes the one with larger x and top the one with smaller x.
            mLeft = mRight = mTop = mBottom = 0;
            for (int i = 1; i < mHullCount; i++)
            {
                double x = mHullPoints[i].X;
                double y = mHullPoints[i].Y;

                if (x < mHullPoints[mLeft].X)
                    mLeft = i;
                else if (x > mHullPoints[mRight].X)
                    mRight = i;
                else if (x == mHullPoints[mLeft].X && y < mHullPoints[mLeft].Y)
                    mLeft = i;
                else if (x == mHullPoints[mRight].X && y > mHullPoints[mRight].Y)
                    mRight = i;

                if (y < mHullPoints[mBottom].Y)
                    mBottom = i;
                else if (y > mHullPoints[mTop].Y)
                    mTop = i;
                else if (y == mHullPoints[mBottom].Y && x > mHullPoints[mBottom].X)
                    mBottom = i;
                else if (y == mHullPoints[mTop].Y && x < mHullPoints[mTop].X)
                    mTop = i;
            }
        }
    }
}
