using System;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// A point in 2D space, with the same meaning as the WPF Point. Two points are equal when
    /// both coordinates are equal.
    /// </summary>
    public struct NgPoint : IEquatable<NgPoint>
    {
        private double _x;
        private double _y;

        public NgPoint(double x, double y)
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

        /// <summary>
        /// The vector from point2 to point1.
        /// </summary>
        public static NgVector Subtract(NgPoint point1, NgPoint point2)
        {
            return new NgVector(point1._x - point2._x, point1._y - point2._y);
        }

        /// <summary>
        /// Transforms the point by the matrix.
        /// </summary>
        public static NgPoint Multiply(NgPoint point, NgMatrix matrix)
        {
            return matrix.Transform(point);
        }

        public static NgVector operator -(NgPoint point1, NgPoint point2)
        {
            return Subtract(point1, point2);
        }

        public bool Equals(NgPoint other)
        {
            return _x.Equals(other._x) && _y.Equals(other._y);
        }

        public override bool Equals(object obj)
        {
            return obj is NgPoint && Equals((NgPoint)obj);
        }

        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ _y.GetHashCode();
        }
    }
}
