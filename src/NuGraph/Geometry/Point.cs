namespace i2.Notebook.NuGraph.Geometry
{
    /// <summary>
    /// A mutable point in two dimensions.
    /// </summary>
    public struct Point
    {
        private double mX;
        private double mY;

        public Point(double x, double y)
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
        /// The point moved by the vector.
        /// </summary>
        public static Point Add(Point point, Vector vector)
        {
            return new Point(point.mX + vector.X, point.mY + vector.Y);
        }

        /// <summary>
        /// The point transformed by the matrix.
        /// </summary>
        public static Point Multiply(Point point, Matrix matrix)
        {
            return matrix.Transform(point);
        }

        /// <summary>
        /// The vector from point2 to point1.
        /// </summary>
        public static Vector operator -(Point point1, Point point2)
        {
            return new Vector(point1.mX - point2.mX, point1.mY - point2.mY);
        }
    }
}
