using System;

namespace i2.Notebook.NuGraph.Geometry
{
    /// <summary>
    /// An axis-aligned rectangle stored as its smallest corner (Left, Top) and a size, with Y
    /// growing from Top to Bottom. Empty holds no point: it has infinite corners and negative
    /// infinite size, so the first Union into it yields the other rectangle unchanged.
    /// </summary>
    public struct Rect
    {
        private double mX;
        private double mY;
        private double mWidth;
        private double mHeight;

        private static readonly Rect sEmpty = new Rect(double.PositiveInfinity, double.PositiveInfinity,
            double.NegativeInfinity, double.NegativeInfinity);

        private Rect(double x, double y, double width, double height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        /// <summary>
        /// The smallest rectangle holding both points.
        /// </summary>
        public Rect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y),
                Math.Abs(point1.X - point2.X), Math.Abs(point1.Y - point2.Y))
        {
        }

        public Rect(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public static Rect Empty
        {
            get { return sEmpty; }
        }

        private bool IsEmpty
        {
            get { return mWidth < 0; }
        }

        public double Left
        {
            get { return mX; }
        }

        public double Top
        {
            get { return mY; }
        }

        public double Right
        {
            get { return IsEmpty ? double.NegativeInfinity : mX + mWidth; }
        }

        public double Bottom
        {
            get { return IsEmpty ? double.NegativeInfinity : mY + mHeight; }
        }

        public double Width
        {
            get { return mWidth; }
        }

        public double Height
        {
            get { return mHeight; }
        }

        /// <summary>
        /// Grows this rectangle to hold the other one too.
        /// </summary>
        public void Union(Rect rect)
        {
            if (IsEmpty)
            {
                this = rect;
            }
            else if (!rect.IsEmpty)
            {
                double left = Math.Min(Left, rect.Left);
                double top = Math.Min(Top, rect.Top);
                double right = Math.Max(Right, rect.Right);
                double bottom = Math.Max(Bottom, rect.Bottom);
                this = new Rect(left, top, right - left, bottom - top);
            }
        }

        /// <summary>
        /// Grows this rectangle to hold the point too.
        /// </summary>
        public void Union(Point point)
        {
            Union(new Rect(point, point));
        }

        /// <summary>
        /// The rectangle moved by the vector.
        /// </summary>
        public static Rect Offset(Rect rect, Vector offsetVector)
        {
            return new Rect(rect.mX + offsetVector.X, rect.mY + offsetVector.Y, rect.mWidth, rect.mHeight);
        }
    }
}
