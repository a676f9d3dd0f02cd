/*
 * Holds a width and a height as one mutable value. Nothing checks the numbers, so a Rect built
 * from a location and a Size keeps them exactly as given.
 */
namespace i2.Notebook.NuGraph.Geometry
{
    /// <summary>
    /// A mutable width and height.
    /// </summary>
    public struct Size
    {
        private double mWidth;
        private double mHeight;

        public Size(double width, double height)
        {
            mWidth = width;
            mHeight = height;
        }

        /// <summary>
        /// Size is a struct, so setting Width on a copy leaves the original unchanged.
        /// </summary>
        public double Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public double Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }
    }
}
