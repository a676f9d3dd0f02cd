using System;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// An axis-aligned rectangle given by its top-left corner (smallest X and Y) and its size, as
    /// in the WPF Rect. Empty holds no point; the union of Empty with a rectangle is that
    /// rectangle.
    /// </summary>
    public struct NgRect
    {
        private double _x;
        private double _y;
        private double _width;
        private double _height;

        private static readonly NgRect s_empty = new NgRect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

        public NgRect(NgPoint location, NgSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public NgRect(double x, double y, double width, double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public static NgRect Empty
        {
            get { return s_empty; }
        }

        private bool IsEmpty
        {
            get { return _width < 0; }
        }

        public double Left
        {
            get { return _x; }
        }

        public double Top
        {
            get { return _y; }
        }

        public double Right
        {
            get { return IsEmpty ? double.NegativeInfinity : _x + _width; }
        }

        public double Bottom
        {
            get { return IsEmpty ? double.NegativeInfinity : _y + _height; }
        }

        public double Width
        {
            get { return _width; }
        }

        public double Height
        {
            get { return _height; }
        }

        /// <summary>
        /// Grows this rectangle to the smallest one holding both it and rect.
        /// </summary>
        public void Union(NgRect rect)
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
                _x = left;
                _y = top;
                _width = right - left;
                _height = bottom - top;
            }
        }

        /// <summary>
        /// Moves the rectangle by the vector.
        /// </summary>
        public void Offset(NgVector offsetVector)
        {
            _x += offsetVector.X;
            _y += offsetVector.Y;
        }
    }
}
