namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// A width and a height, as in the WPF Size.
    /// </summary>
    public struct NgSize
    {
        private double _width;
        private double _height;

        public NgSize(double width, double height)
        {
            _width = width;
            _height = height;
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }
    }
}
