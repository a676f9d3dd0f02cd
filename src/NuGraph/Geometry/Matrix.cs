using System;

namespace i2.Notebook.NuGraph.Geometry
{
    /// <summary>
    /// An affine transform of the plane for row vectors: a point (x, y) maps to
    /// (x·M11 + y·M21 + OffsetX, x·M12 + y·M22 + OffsetY).
    /// </summary>
    public struct Matrix
    {
        private double mM11;
        private double mM12;
        private double mM21;
        private double mM22;
        private double mOffsetX;
        private double mOffsetY;

        private Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            mM11 = m11;
            mM12 = m12;
            mM21 = m21;
            mM22 = m22;
            mOffsetX = offsetX;
            mOffsetY = offsetY;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 1, 0, 0); }
        }

        /// <summary>
        /// Appends a rotation by angle radians about the point (centerX, centerY); a positive angle
        /// turns the X axis towards the Y axis.
        /// </summary>
        public void RotateAt(double angle, double centerX, double centerY)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            Matrix rotation = new Matrix(cos, sin, -sin, cos,
                centerX * (1 - cos) + centerY * sin,
                centerY * (1 - cos) - centerX * sin);
            this = Multiply(this, rotation);
        }

        /// <summary>
        /// The transform applying matrix1 first and then matrix2.
        /// </summary>
        private static Matrix Multiply(Matrix matrix1, Matrix matrix2)
        {
            return new Matrix(
                matrix1.mM11 * matrix2.mM11 + matrix1.mM12 * matrix2.mM21,
                matrix1.mM11 * matrix2.mM12 + matrix1.mM12 * matrix2.mM22,
                matrix1.mM21 * matrix2.mM11 + matrix1.mM22 * matrix2.mM21,
                matrix1.mM21 * matrix2.mM12 + matrix1.mM22 * matrix2.mM22,
                matrix1.mOffsetX * matrix2.mM11 + matrix1.mOffsetY * matrix2.mM21 + matrix2.mOffsetX,
                matrix1.mOffsetX * matrix2.mM12 + matrix1.mOffsetY * matrix2.mM22 + matrix2.mOffsetY);
        }

        internal Point Transform(Point point)
        {
            return new Point(
                point.X * mM11 + point.Y * mM21 + mOffsetX,
                point.X * mM12 + point.Y * mM22 + mOffsetY);
        }
    }
}
