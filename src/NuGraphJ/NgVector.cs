using System;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// A displacement in 2D space, with the same meaning as the WPF Vector.
    /// </summary>
    public struct NgVector
    {
        private double _x;
        private double _y;

        public NgVector(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public double Length
        {
            get { return Math.Sqrt(_x * _x + _y * _y); }
        }

        /// <summary>
        /// Sets both components.
        /// </summary>
        public void Reset(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// The unit vector in the direction of vector. A zero vector gives NaN components.
        /// </summary>
        public static NgVector Normalize(NgVector vector)
        {
            double length = vector.Length;
            return new NgVector(vector._x / length, vector._y / length);
        }

        /// <summary>
        /// The dot product of the two vectors.
        /// </summary>
        public static double Multiply(NgVector vector1, NgVector vector2)
        {
            return vector1._x * vector2._x + vector1._y * vector2._y;
        }
    }
}
