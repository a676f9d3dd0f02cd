/*
 * Stores a vertex box as a top-left position and a size, and derives its centre, half extents,
 * bounding rectangle and diagonal from these on every read, so nothing derived is cached. Setting
 * the centre moves the position and keeps the size, while setting the size keeps the position, so
 * the centre shifts.
 */
using System;

using i2.Notebook.NuGraph.Geometry;

namespace i2.Notebook.NuGraph.Layout
{
	/// <summary>
	/// This class describes the layout of a vertex within a graph.
	/// </summary>
	public class VertexGeometry
	{
		private Point mPosition;
		private Size mSize;

		/// <summary>
		/// Default constructor. 
		/// All values are initialised to zero.
		/// </summary>
		public VertexGeometry()
		{
			mPosition = new Point(0, 0);
			mSize = new Size(0, 0);
		}

		public VertexGeometry(double x, double y, double width, double height)
		{
			mPosition = new Point(x, y);
			mSize = new Size(width, height);
		}

		public VertexGeometry(Point pos, Size size)
		{
			mPosition = pos;
			mSize = size;
		}

		/// <summary>
		/// Copy constructor. All fields are copied from an existing vertex layout.
		/// </summary>
		/// <param name="vertexLayout"></param>
		public VertexGeometry(VertexGeometry vertexLayout)
		{
			mPosition = vertexLayout.Position;
			mSize = vertexLayout.Size;
		}

		/// <summary>
		/// The rectangle occupied by this vertex.
		/// </summary>
		public Rect BoundingBox
		{
			get { return new Rect(mPosition, mSize); }
		}

		/// <summary>
		/// Get/set the top left corner of this vertex.
		/// </summary>
		public Point Position
		{
			get { return mPosition; }
			set { mPosition = value; }
		}

		public double PositionX
		{
			get { return mPosition.X; }
			set { mPosition.X = value; }
		}

		public double PositionY
		{
			get { return mPosition.Y; }
			set { mPosition.Y = value; }
		}

		/// <summary>
		/// Get/set this vertex's layout by its centre rather than its top left corner.
		/// </summary>
		public Point Center
		{
			get
			{
				// Example: position (10,20) and size (40,30) give centre (30,35); setting that
				// centre back with the same size restores the position.
				Point result = mPosition;
				result.X += mSize.Width / 2.0;
				result.Y += mSize.Height / 2.0;
				return result;
			}
			set
			{
				// Uses the current size, so when both change, set the size first and then the
				// centre.
				mPosition.X = value.X - mSize.Width / 2.0;
				mPosition.Y = value.Y - mSize.Height / 2.0;
			}
		}

		public double CenterX
		{
			get { return mPosition.X + mSize.Width / 2.0; }
			set { mPosition.X = value - mSize.Width / 2.0; }
		}

		public double CenterY
		{
			get { return mPosition.Y + mSize.Height / 2.0; }
			set { mPosition.Y = value - mSize.Height / 2.0; }
		}

		/// <summary>
		/// Get/set this vertex's size. 
		/// This is the minimum bounding rectangle for the vertex.
		/// </summary>
		public Size Size
		{
			get { return mSize; }
			set { mSize = value; }
		}

		/// <summary>
		/// Get/set this vertex's width.
		/// </summary>
		public double Width
		{
			get { return mSize.Width; }
			set { mSize.Width = value; }
		}

		/// <summary>
		/// Get this vertex's semi-width (half the width).
		/// </summary>
		public double SemiWidth
		{
			get { return mSize.Width / 2.0; }
		}

		/// <summary>
		/// Get/set this vertex's height.
		/// </summary>
		public double Height
		{
			get { return mSize.Height; }
			set { mSize.Height = value; }
		}

		/// <summary>
		/// Get this vertex's semi-height (half the height).
		/// </summary>
		public double SemiHeight
		{
			get { return mSize.Height / 2.0; }
		}

		/// <summary>
		/// Get the length of a diagonal between two corners which can be
		/// used as a "nominal" size of this vertex. Used for distance calculations.
		/// </summary>
		public double Diameter
		{
			// Example: a 30 by 40 box gives 50.
			get { return Math.Sqrt(Width * Width + Height * Height); }
		}
	}
}
