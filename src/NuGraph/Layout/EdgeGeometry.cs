using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;

namespace i2.Notebook.NuGraph.Layout
{
	/// <summary>
	/// Description of EdgeGeometry.
	/// </summary>
	public class EdgeGeometry
	{
		#region Data Members

		Vector mEndPoint1;

		Vector mEndPoint2;

		List<Point> mControlPoints;

		#endregion

		#region Constructors

		public EdgeGeometry()
		{
			mControlPoints = new List<Point>();
		}

		/// <summary>
		/// Copies the end points and control points of another instance.
		/// </summary>
		/// <param name="edgeLayout">The EdgeGeometry object to copy data from.</param>
		public EdgeGeometry(EdgeGeometry edgeLayout)
		{
			// Copies point by point into a new list, so later edits to either instance do not
			// affect the other.
			mControlPoints = new List<Point>();

			mEndPoint1 = edgeLayout.mEndPoint1;
			mEndPoint2 = edgeLayout.mEndPoint2;
			for (int i = 0; i < edgeLayout.ControlPointCount; ++i)
			{
				InsertControlPoint(i, edgeLayout.GetControlPoint(i));
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Specifies the starting point of the surface.
		/// </summary>
		/// <seealso cref="EndPoint2"/>
		public Vector EndPoint1
		{
			get { return mEndPoint1; }
			set { mEndPoint1 = value; }
		}

		/// <summary>
		/// Specifies the ending point of the surface.
		/// </summary>
		/// <seealso cref="EndPoint1"/>
		public Vector EndPoint2
		{
			get { return mEndPoint2; }
			set { mEndPoint2 = value; }
		}

		public int ControlPointCount
		{
			get { return mControlPoints.Count; }
		}

		#endregion

		#region Methods

		/// <param name="i">Index of the control point.</param>
		public Point GetControlPoint(int i)
		{
			return mControlPoints[i];
		}

		/// <param name="i">Index of the control point.</param>
		/// <param name="pos">The new position.</param>
		public void SetControlPoint(int i, Point pos)
		{
			mControlPoints[i] = pos;
		}

		public void InsertControlPoint(int i, Point pos)
		{
			// Index equal to Count is allowed and appends; anything outside [0, Count] throws.
			if (i < 0 || i > mControlPoints.Count)
			{
				throw new ArgumentOutOfRangeException("i");
			}
			if (i < mControlPoints.Count)
			{
				mControlPoints.Insert(i, pos);
			}
			else
			{
				// NOTE This is the same as saying mControlPoints.Add( pos ).
				mControlPoints.Add(pos);
			}
		}

		public void RemoveControlPoint(int i)
		{
			// Throws ArgumentOutOfRangeException when i is outside [0, Count - 1].
			mControlPoints.RemoveAt(i);
		}

		public void AddControlPoint(Point pos)
		{
			mControlPoints.Add(pos);
		}

		public void ClearControlPoints()
		{
			mControlPoints.Clear();
		}

		/// <summary>
		/// Can be used to get a list of Point objects that this
		/// EdgeGeometry object currently references. The returned
		/// List object is completely separate from the instance
		/// at the time of the call.
		/// </summary>
		/// <returns>A list completely detached from this EdgeGeometry
		/// instance.</returns>
		public List<Point> GetControlPoints()
		{
			var list = new List<Point>(mControlPoints.Count);
			for (int i = 0; i < mControlPoints.Count; ++i)
			{
				list.Add(mControlPoints[i]);
			}
			return list;
		}

		#endregion
	}
}
