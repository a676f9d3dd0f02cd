using System;

namespace i2.Notebook.NuGraph.Geometry
{
    /// <summary>
    /// A mutable displacement in two dimensions.
    /// </summary>
    public struct Vector
    {
        private double mX;
        private double mY;

        public Vector(double x, double y)
        {
            mX = x;
            mY = y;
        }

        public double X
        {
            get { return mX; }
            set { mX = value; }
        }

        public double Y
        {
            get { return mY; }
            set { mY = value; }
        }

        /// <summary>
        /// Scales this vector to length 1. A zero vector becomes NaN.
        /// </summary>
        public void Normalize()
        {
            double length = Math.Sqrt(mX * mX + mY * mY);
            mX /= length;
            mY /= length;
        }

        /// <summary>
        /// The dot product of the two vectors.
        /// </summary>
        public static double Multiply(Vector vector1, Vector vector2)
        {
            return vector1.mX * vector2.mX + vector1.mY * vector2.mY;
        }
    }
}
