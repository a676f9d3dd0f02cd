using System;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// A 2D affine transform in the WPF Matrix layout: a point (x, y) maps to
    /// (x*M11 + y*M21 + OffsetX, x*M12 + y*M22 + OffsetY). Angles are in radians.
    /// </summary>
    public struct NgMatrix
    {
        private double _m11;
        private double _m12;
        private double _m21;
        private double _m22;
        private double _offsetX;
        private double _offsetY;

        public NgMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            _m11 = m11;
            _m12 = m12;
            _m21 = m21;
            _m22 = m22;
            _offsetX = offsetX;
            _offsetY = offsetY;
        }

        public static NgMatrix Identity
        {
            get { return new NgMatrix(1, 0, 0, 1, 0, 0); }
        }

        public double M11
        {
            get { return _m11; }
        }

        public double M12
        {
            get { return _m12; }
        }

        /// <summary>
        /// Appends a rotation by angle (radians; positive turns the X axis towards the Y axis)
        /// about the point (centerX, centerY).
        /// </summary>
        public void RotateAt(double angle, double centerX, double centerY)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double dx = centerX * (1 - cos) + centerY * sin;
            double dy = centerY * (1 - cos) - centerX * sin;
            this = Multiply(this, new NgMatrix(cos, sin, -sin, cos, dx, dy));
        }

        internal NgPoint Transform(NgPoint point)
        {
            return new NgPoint(point.X * _m11 + point.Y * _m21 + _offsetX, point.X * _m12 + point.Y * _m22 + _offsetY);
        }

        // first applied, then second.
        private static NgMatrix Multiply(NgMatrix first, NgMatrix second)
        {
            return new NgMatrix(
                first._m11 * second._m11 + first._m12 * second._m21,
                first._m11 * second._m12 + first._m12 * second._m22,
                first._m21 * second._m11 + first._m22 * second._m21,
                first._m21 * second._m12 + first._m22 * second._m22,
                first._offsetX * second._m11 + first._offsetY * second._m21 + second._offsetX,
                first._offsetX * second._m12 + first._offsetY * second._m22 + second._offsetY);
        }
    }
}
