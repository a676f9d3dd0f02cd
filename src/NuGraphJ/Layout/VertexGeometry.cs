using System;
using System.Globalization;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout {
    /// <summary>
    /// A geometry assigned to a vertex.
    /// </summary>
    /// <remarks>
    /// Time complexity: creation is O(1).
    /// </remarks>
    public class VertexGeometry {

        #region Private variables

        /*
         * Geometric class of this VertexGeometry.
         */
        private VertexType mType;

        /*
         * Size.
         */
        private NgSize mSize;

        /*
         * Centerpoint of this geometry.
         */
        private NgPoint mCenter;

        /*
         * Offset from the center of the drawing origin.
         */
        private NgVector mOrigin;

        #endregion

        #region Creation and disposal

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexGeometry"/> class.
        /// </summary>
        public VertexGeometry() : this(VertexType.Icon, new NgPoint(), new NgSize(), new NgVector()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexGeometry"/> class.
        /// </summary>
        /// <param name="center">The centerpoint of the geometry.</param>
        public VertexGeometry(NgPoint center) : this(VertexType.Icon, center, new NgSize(), new NgVector()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexGeometry"/> class.
        /// </summary>
        /// <param name="center">The centerpoint of the geometry.</param>
        /// <param name="size">The size of the geometry.</param>
        public VertexGeometry(NgPoint center, NgSize size) : this(VertexType.Icon, center, size, new NgVector()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexGeometry"/> class.
        /// </summary>
        /// <param name="center">The centerpoint of the geometry.</param>
        /// <param name="size">The size of the geometry.</param>
        /// <param name="origin">The drawing origin of the geometry.</param>
        public VertexGeometry(NgPoint center, NgSize size, NgVector origin) : this(VertexType.Icon, center, size, origin) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexGeometry"/> class.
        /// </summary>
        /// <param name="type">The geometry type.</param>
        /// <param name="center">The centerpoint of the geometry.</param>
        /// <param name="size">The size of the geometry.</param>
        /// <param name="origin">The drawing origin of the geometry.</param>
        public VertexGeometry(VertexType type, NgPoint center, NgSize size, NgVector origin) {
            // Center is the stored anchor; position, bounding box and drawing origin are all
            // derived from it on every read, so none of them can go stale.
            mType = type;
            mCenter = center;
            mSize = size;
            mOrigin = origin;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public VertexGeometry(VertexGeometry vertexGeometry) {
            // Copies are taken field by field; the point, size and vector types are assigned by
            // value, so later edits to either geometry do not touch the other.
            mType = vertexGeometry.Type;
            mSize = vertexGeometry.Size;
            mCenter = vertexGeometry.Center;
            mOrigin = vertexGeometry.mOrigin;
        }
        #endregion

        #region attributes

        /// <summary>
        /// Gets the bounding box.
        /// </summary>
        /// <value>The bounding box.</value>
        public NgRect BoundingBox {
            get {
                return new NgRect(Position, Size);
            }
        }

        /// <summary>
        /// Geometric type of this VertexGeometry.
        /// </summary>
        public VertexType Type {
            get {
                return mType;
            }
        }

        /// <summary>
        /// Position from the top left of the bounding box.
        /// </summary>
        public NgPoint Position {
            get {
                // Top-left is the center minus half the size, for example center (10, 20) with
                // size 4 by 6 gives (8, 17).
                return new NgPoint(mCenter.X - mSize.Width / 2, mCenter.Y - mSize.Height / 2);
            }

            set {
                // Setting the position moves the center and keeps the size; the top-left (8, 17)
                // with size 4 by 6 gives center (10, 20).
                mCenter.X = value.X + mSize.Width / 2;
                mCenter.Y = value.Y + mSize.Height / 2;
            }
        }

        /// <summary>
        /// X-position from the top left of the bounding box.
        /// </summary>
        public double PositionX {
            get {
                return mCenter.X - mSize.Width / 2;
            }

            set {
                mCenter.X = value + mSize.Width / 2;
            }
        }

        /// <summary>
        /// Y-position from the top left of the bounding box.
        /// </summary>
        public double PositionY {
            get {
                return mCenter.Y - mSize.Height / 2;
            }
            
            set {
                mCenter.Y = value + mSize.Height / 2;
            }
        }

        /// <summary>
        /// Centerpoint of the geometry.
        /// </summary>
        public NgPoint Center {
            get {
                return mCenter;
            }

            set {
                mCenter = value;
            }
        }

        /// <summary>
        /// X-coordinate of the center.
        /// </summary>
        public double CenterX {
            get {
                return mCenter.X;
            }

            set {
                mCenter.X = value;
            }
        }

        /// <summary>
        /// Y-coordinate of the center.
        /// </summary>
        public double CenterY {
            get {
                return mCenter.Y;
            }

            set {
                mCenter.Y = value;
            }
        }

        /// <summary>
        /// Position of drawing origin of the geometry.
        /// The drawing origin is defined as the origin of the geometry
        /// when it is being drawn, for example on a canvas.
        /// </summary>
        public NgPoint Origin {
            get {
                // The drawing origin is the center plus the stored offset, so moving it keeps the
                // offset and shifts the center instead.
                return new NgPoint(mCenter.X + mOrigin.X, mCenter.Y + mOrigin.Y);
            }

            set {
                // Subtracting the offset is the inverse of the getter, so writing a value and
                // reading it back returns that value.
                mCenter.X = value.X - mOrigin.X;
                mCenter.Y = value.Y - mOrigin.Y;
            }
        }

        /// <summary>
        /// X-position of the drawing origin of the geometry.
        /// </summary>
        public double OriginX {
            get {
                return mCenter.X + mOrigin.X;
            }

            set {
                mCenter.X = value - mOrigin.X;
            }
        }

        /// <summary>
        /// Y-position of the drawing origin of the geometry.
        /// </summary>
        public double OriginY {
            get {
                return mCenter.Y + mOrigin.Y;
            }

            set {
                mCenter.Y = value - mOrigin.Y;
            }
        }

        /// <summary>
        /// Gets the geometry size.
        /// The GeometrySize of the geometry.
        /// </summary>
        public NgSize Size {
            get {
                return mSize;
            }
        }

        /// <summary>
        /// Gets the width of the geometry.
        /// </summary>
        /// <value>The width of the geometry.</value>
        public double Width {
            get {
                return mSize.Width;
            }
        }

        /// <summary>
        /// Gets the semi-width of the geometry.
        /// </summary>
        /// <remarks>
        /// The semi-width is equal to half the width of the geometry.
        /// </remarks>
        /// <value>The semi-width of the geometry.</value>
        public double SemiWidth {
            get {
                return mSize.Width/2;
            }
        }

        /// <summary>
        /// Gets the height of the geometry.
        /// </summary>
        /// <value>The height of the geometry.</value>
        public double Height {
            get {
                return mSize.Height;
            }
        }
        
        /// <summary>
        /// Gets the semi-height of the geometry.
        /// </summary>
        /// <remarks>
        /// The semi-height is equal to half the height of the geometry.
        /// </remarks>
        /// <value>The semi-height of the geometry.</value>
        public double SemiHeight {
            get {
                return mSize.Height/2;
            }
        }

        /// <summary>
        /// Gets the diameter (i.e. the length of the longest diagonal) of the geometry.
        /// </summary>
        /// <value>The diameter of the geometry.</value>
        public double Diameter {
            get {
                // Full diagonal of the bounding box, for example 3 by 4 gives 5.
                return Math.Sqrt(Width*Width + Height*Height);
            }
        }
        #endregion

        #region member methods

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <remarks>
        /// Performance: O(m), where m is the number of characters in 
        /// the resulting string.
        /// </remarks>
        /// <returns>
        /// A <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </returns>
        public override string ToString() {
            // Seven comma-separated fields in the order type, center X, center Y, width, height,
            // origin X, origin Y; TryParse reads the same order. Numbers use the invariant culture,
            // so a decimal comma never adds fields.
            CultureInfo culture = CultureInfo.InvariantCulture;
            string str = mType.ToString() + "," + mCenter.X.ToString(culture) + "," + mCenter.Y.ToString(culture) + "," + mSize.Width.ToString(culture) + "," + mSize.Height.ToString(culture) + "," + mOrigin.X.ToString(culture) + "," + mOrigin.Y.ToString(culture);

            return str;
        }

        /// <summary>
        /// Parses the specified geometry string.
        /// </summary>
        /// <remarks>
        /// Performance: O(n), where n is the number of characters in the
        /// geometryString parameter.
        /// </remarks>
        /// <param name="geometryString">The geometry string.</param>
        /// <param name="vg">The VertexGeometry.</param>
        /// <returns><c>True</c> if parsing was succeful; <c>false</c> otherwise.</returns>
        public static bool TryParse(string geometryString, out VertexGeometry vg) {
            vg = null;
            // Text inside double quotes is kept together when splitting on commas.
            string[] tokens = TextUtilities.Split(geometryString, ",", "\"", true);

            // Anything other than exactly seven fields is rejected and vg stays null.
            if (tokens.Length != 7)
                return false;

            VertexType vertexType = VertexType.Icon;

            // Icon is passed as the fallback value for the type field.
            if (! NgEnum.TryParse<VertexType>(tokens[0], vertexType, out vertexType))
                return false;

            double x, y, w, h, xOrigin, yOrigin;

            // Each number is parsed with the invariant culture, matching ToString; on the first
            // failure the method returns false without building a geometry.
            NumberStyles styles = NumberStyles.Float | NumberStyles.AllowThousands;
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (! double.TryParse(tokens[1], styles, culture, out x))
                return false;

            if (! double.TryParse(tokens[2], styles, culture, out y))
                return false;

            if (! double.TryParse(tokens[3], styles, culture, out w))
                return false;

            if (! double.TryParse(tokens[4], styles, culture, out h))
                return false;
            
            if (!double.TryParse(tokens[5], styles, culture, out xOrigin))
                return false;

            if (!double.TryParse(tokens[6], styles, culture, out yOrigin))
                return false;

            NgPoint center = new NgPoint(x, y);
            NgSize geometrySize = new NgSize(w, h);
            NgVector origin = new NgVector(xOrigin, yOrigin);

            vg = new VertexGeometry(vertexType, center, geometrySize, origin);

            return true;
        }
        #endregion
    }
}
