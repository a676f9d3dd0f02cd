/*
 * Keeps one geometry object per vertex and one per edge, in two dictionaries keyed by the graph's
 * own vertex and edge objects. Every query is a lookup in those dictionaries, so asking about an
 * item that is not in the layout throws from the lookup. Edge geometry holds two end-point offsets,
 * measured from the drawing origins (VertexGeometry.Origin) of the edge's two vertices, plus a list
 * of absolute control points; the path, bounding-box and transform methods all combine the two in
 * that way.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout
{
	/// <summary>
	/// Holds the geometry of the vertices and edges of a graph.
	/// </summary>
	public class Layout<TVertex, TEdge> where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// A map of vertices and their geometry
		/// </summary>
		protected Dictionary<TVertex, VertexGeometry> mVertexGeometry;

		/// <summary>
		/// A map of edges and their geometry
		/// </summary>
		protected Dictionary<TEdge, EdgeGeometry> mEdgeGeometry;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Layout()
		{
			mVertexGeometry = new Dictionary<TVertex, VertexGeometry>();
			mEdgeGeometry = new Dictionary<TEdge, EdgeGeometry>();
		}

		/// <summary>
		/// Constructor specifying which vertices and edges are in this layout; each gets default
		/// geometry.
		/// </summary>
		public Layout(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges)
			: this()
		{
			foreach (TVertex v in vertices)
				mVertexGeometry[v] = new VertexGeometry();

			foreach (TEdge e in edges)
				mEdgeGeometry[e] = new EdgeGeometry();
		}

		/// <summary>
		/// Deep copy: every entry gets a new geometry object built from the source's, so edits to
		/// either layout leave the other as it was. The vertex and edge keys are shared.
		/// </summary>
		public Layout(Layout<TVertex, TEdge> layout)
			: this()
		{
			foreach (KeyValuePair<TVertex, VertexGeometry> pair in layout.mVertexGeometry)
				mVertexGeometry[pair.Key] = new VertexGeometry(pair.Value);

			foreach (KeyValuePair<TEdge, EdgeGeometry> pair in layout.mEdgeGeometry)
				mEdgeGeometry[pair.Key] = new EdgeGeometry(pair.Value);
		}

		public VertexGeometry Geometry(TVertex v)
		{
			return mVertexGeometry[v];
		}

		public EdgeGeometry Geometry(TEdge e)
		{
			return mEdgeGeometry[e];
		}

		public bool TryGetGeometry(TVertex v, out VertexGeometry vg)
		{
			return mVertexGeometry.TryGetValue(v, out vg);
		}

		public bool TryGetGeometry(TEdge e, out EdgeGeometry eg)
		{
			return mEdgeGeometry.TryGetValue(e, out eg);
		}

		/// <summary>
		/// Setting adds the vertex or replaces its geometry object.
		/// </summary>
		public VertexGeometry this[TVertex v]
		{
			get { return mVertexGeometry[v]; }
			set { mVertexGeometry[v] = value; }
		}

		public EdgeGeometry this[TEdge e]
		{
			get { return mEdgeGeometry[e]; }
			set { mEdgeGeometry[e] = value; }
		}

		public NgPoint GetCentre(TVertex v)
		{
			return mVertexGeometry[v].Center;
		}

		public NgPoint GetOrigin(TVertex v)
		{
			return mVertexGeometry[v].Origin;
		}

		public void SetCenter(TVertex v, NgPoint pos)
		{
			mVertexGeometry[v].Center = pos;
		}

		public void SetCenter(TVertex v, double x, double y)
		{
			VertexGeometry vg = mVertexGeometry[v];
			vg.CenterX = x;
			vg.CenterY = y;
		}

		public double GetWidth(TVertex v)
		{
			return mVertexGeometry[v].Width;
		}

		public double GetSemiWidth(TVertex v)
		{
			return mVertexGeometry[v].SemiWidth;
		}

		public double GetHeight(TVertex v)
		{
			return mVertexGeometry[v].Height;
		}

		public double GetSemiHeight(TVertex v)
		{
			return mVertexGeometry[v].SemiHeight;
		}

		/// <summary>
		/// The stored end point is an offset from the drawing origin of Vertex1, so the absolute
		/// point follows the vertex when it moves.
		/// </summary>
		public NgPoint GetEndPoint1(TEdge e)
		{
			NgPoint origin = mVertexGeometry[e.Vertex1].Origin;
			NgVector offset = mEdgeGeometry[e].EndPoint1;
			return new NgPoint(origin.X + offset.X, origin.Y + offset.Y);
		}

		public NgPoint GetEndPoint2(TEdge e)
		{
			NgPoint origin = mVertexGeometry[e.Vertex2].Origin;
			NgVector offset = mEdgeGeometry[e].EndPoint2;
			return new NgPoint(origin.X + offset.X, origin.Y + offset.Y);
		}

		/// <summary>
		/// End point 1, the control points in order, then end point 2; segment i runs from path
		/// point i to i + 1, as LinkInfo.LabelSegment counts them.
		/// </summary>
		public List<NgPoint> GetPathPoints(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			List<NgPoint> pathPoints = new List<NgPoint>(eg.ControlPointCount + 2);
			pathPoints.Add(GetEndPoint1(e));
			for (int i = 0; i < eg.ControlPointCount; i++)
				pathPoints.Add(eg.GetControlPoint(i));
			pathPoints.Add(GetEndPoint2(e));
			return pathPoints;
		}

		/// <summary>
		/// The sum of the segment lengths of the edge's path.
		/// </summary>
		public double GetPathLength(TEdge e)
		{
			List<NgPoint> pathPoints = GetPathPoints(e);
			double length = 0;
			for (int i = 1; i < pathPoints.Count; i++)
				length += (pathPoints[i] - pathPoints[i - 1]).Length;
			return length;
		}

		public int ControlPointCount(TEdge e)
		{
			return mEdgeGeometry[e].ControlPointCount;
		}

		public void SetControlPoint(TEdge e, int i, NgPoint pos)
		{
			mEdgeGeometry[e].SetControlPoint(i, pos);
		}

		public void InsertControlPoint(TEdge e, int i, NgPoint pos)
		{
			mEdgeGeometry[e].InsertControlPoint(i, pos);
		}

		public void AddControlPoint(TEdge e, NgPoint pos)
		{
			mEdgeGeometry[e].AddControlPoint(pos);
		}

		/// <summary>
		/// Convert the edge to a straight line: removes all control points and zeros the end-point
		/// offsets, which puts both ends at the drawing origins of the vertices.
		/// </summary>
		private void ClearEdgePath(EdgeGeometry eg)
		{
			eg.ClearControlPoints();
			eg.EndPoint1 = new NgVector(0, 0);
			eg.EndPoint2 = new NgVector(0, 0);
		}

		/// <summary>
		/// Convert the given edges to straight lines.
		/// </summary>
		public void ClearEdgePaths(IEnumerable<TEdge> edges)
		{
			foreach (TEdge e in edges)
				ClearEdgePath(mEdgeGeometry[e]);
		}

		/// <summary>
		/// Convert every edge to a straight line.
		/// </summary>
		public void ClearAllEdgePaths()
		{
			foreach (EdgeGeometry eg in mEdgeGeometry.Values)
				ClearEdgePath(eg);
		}

		/// <summary>
		/// Where a sequence of control points are collinear, this method removes the middle points.
		/// </summary>
		public void CompactAllEdgePaths()
		{
			foreach (TEdge e in mEdgeGeometry.Keys)
				CompactEdgePath(e);
		}

		private void CompactEdgePath(TEdge e)
		{
			// Walks the path points three at a time: first is the last point kept, second is the
			// candidate, third is the next point. A collinear candidate is marked and first stays
			// put, so a straight run is judged against its start. Path index second is control
			// point second - 1; the end points are never marked.
			List<NgPoint> pathPoints = GetPathPoints(e);
			List<int> indices = new List<int>();
			int first = 0;
			int second = 1;
			for (int third = 2; third < pathPoints.Count; third++)
			{
				if (PointsAreCollinear(pathPoints[first], pathPoints[second], pathPoints[third]))
					indices.Add(second - 1);
				else
					first = second;

				second = third;
			}
			EdgeGeometry eg = mEdgeGeometry[e];
			// Removing from the highest index down keeps the lower marked indices valid.
			for (int i = indices.Count - 1; i >= 0; i--)
				eg.RemoveControlPoint(indices[i]);
		}

		/// <summary>
		/// The tolerance grows with the distance from p to r: the cross product of p→q and p→r
		/// must be at most 1% of the squared length of p→r.
		/// </summary>
		private bool PointsAreCollinear(NgPoint p, NgPoint q, NgPoint r)
		{
			double a = q.X - p.X;
			double b = q.Y - p.Y;
			double c = r.X - p.X;
			double d = r.Y - p.Y;
			double A = Math.Abs(a * d - c * b);
			double B = Math.Abs(c * c + d * d);
			return (A <= 0.01 * B);
		}

		/// <summary>
		/// Reverses the geometry of each edge (end points swapped, control points and label
		/// placement run backwards), for edges laid out against their Vertex1 to Vertex2 direction.
		/// </summary>
		public void ReverseGeometry(IEnumerable<TEdge> edges)
		{
			foreach (TEdge e in edges)
				mEdgeGeometry[e].Reverse();
		}

		/// <summary>
		/// Puts every label of the edge on the given segment, spread evenly over the whole of it.
		/// </summary>
		public void DistributeLabelsOnSegment(TEdge e, int segment)
		{
			DistributeLabelsOnSegment(e, segment, 0, 100);
		}

		/// <summary>
		/// Puts every label of the edge on the given segment, spread evenly between the positions
		/// pos0 and pos1 (percentages of the segment): n labels sit at pos0 + k(pos1 - pos0)/(n+1)
		/// for k = 1..n, so a single label sits midway.
		/// </summary>
		public void DistributeLabelsOnSegment(TEdge e, int segment, int pos0, int pos1)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			int n = eg.LinkCount;
			int k = 1;
			foreach (LinkInfo info in eg.Links)
			{
				info.LabelSegment = segment;
				info.LabelPos = pos0 + (int)Math.Round((double)k * (pos1 - pos0) / (n + 1));
				k++;
			}
		}

		/// <summary>
		/// Puts the edge's labels on the longest segment of its path; the first one wins a tie.
		/// </summary>
		public void DistributeLabelsOnLongestSegment(TEdge e)
		{
			List<NgPoint> pathPoints = GetPathPoints(e);
			int longest = 0;
			double longestLength = -1;
			for (int i = 1; i < pathPoints.Count; i++)
			{
				double length = (pathPoints[i] - pathPoints[i - 1]).Length;
				if (length > longestLength)
				{
					longest = i - 1;
					longestLength = length;
				}
			}
			DistributeLabelsOnSegment(e, longest);
		}

		public void DistributeLabelsOnLongestSegment(IEnumerable<TEdge> edges)
		{
			foreach (TEdge e in edges)
				DistributeLabelsOnLongestSegment(e);
		}

		/// <summary>
		/// Return a bounding rectangle to all vertices and edges in the layout.
		/// </summary>
		public NgRect BoundingBox()
		{
			return BoundingBox(mVertexGeometry.Keys, mEdgeGeometry.Keys);
		}

		/// <summary>
		/// The union of the boxes of the given vertices and edges; NgRect.Empty when both are
		/// empty.
		/// </summary>
		public NgRect BoundingBox(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges)
		{
			NgRect boundingBox = NgRect.Empty;
			foreach (TVertex v in vertices)
				boundingBox.Union(BoundingBox(v));

			foreach (TEdge e in edges)
				boundingBox.Union(BoundingBox(e));

			return boundingBox;
		}

		public NgRect BoundingBox(TVertex v)
		{
			return mVertexGeometry[v].BoundingBox;
		}

		/// <summary>
		/// Covers the end points and control points, that is, the corners of the edge's polyline.
		/// </summary>
		public NgRect BoundingBox(TEdge e)
		{
			List<NgPoint> pathPoints = GetPathPoints(e);
			double left = double.PositiveInfinity, top = double.PositiveInfinity;
			double right = double.NegativeInfinity, bottom = double.NegativeInfinity;
			foreach (NgPoint p in pathPoints)
			{
				left = Math.Min(left, p.X);
				top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X);
				bottom = Math.Max(bottom, p.Y);
			}
			return new NgRect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Translate the whole layout by the given delta.
		/// </summary>
		public void Translate(NgVector delta)
		{
			Translate(mVertexGeometry.Keys, mEdgeGeometry.Keys, delta);
		}

		/// <summary>
		/// Moves the given vertices and the control points of the given edges. End points are
		/// offsets from the vertices and follow them without change.
		/// </summary>
		public void Translate(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges, NgVector delta)
		{
			foreach (TVertex v in vertices)
			{
				VertexGeometry vg = mVertexGeometry[v];
				vg.Center = new NgPoint(vg.CenterX + delta.X, vg.CenterY + delta.Y);
			}

			foreach (TEdge e in edges)
			{
				EdgeGeometry eg = mEdgeGeometry[e];
				for (int i = 0; i < eg.ControlPointCount; i++)
				{
					NgPoint control = eg.GetControlPoint(i);
					eg.SetControlPoint(i, new NgPoint(control.X + delta.X, control.Y + delta.Y));
				}
			}
		}

		/// <summary>
		/// Mirror the layout in the X axis within its bounding box.
		/// </summary>
		public void InvertX()
		{
			NgRect boundingBox = BoundingBox();
			Mirror(mVertexGeometry.Keys, mEdgeGeometry.Keys, true, boundingBox.Left + boundingBox.Right);
		}

		/// <summary>
		/// Mirror the layout in the Y axis within its bounding box, for drawing systems whose
		/// origin is at the top left rather than the bottom left.
		/// </summary>
		public void InvertY()
		{
			NgRect boundingBox = BoundingBox();
			Mirror(mVertexGeometry.Keys, mEdgeGeometry.Keys, false, boundingBox.Top + boundingBox.Bottom);
		}

		/// <summary>
		/// Mirror only the given vertices and edges in the Y axis, within their own bounding box.
		/// </summary>
		public void InvertY(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges)
		{
			NgRect boundingBox = BoundingBox(vertices, edges);
			Mirror(vertices, edges, false, boundingBox.Top + boundingBox.Bottom);
		}

		/// <summary>
		/// Maps x (inX) or y to sum - x or sum - y; sum is the box's two sides added, so this
		/// mirrors about the box's centre line. End points are measured
		/// absolutely before the vertices move and stored again against the moved origins, since
		/// an origin offset from the centre does not mirror with the box.
		/// </summary>
		private void Mirror(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges, bool inX, double sum)
		{
			List<TEdge> edgeList = new List<TEdge>(edges);
			NgPoint[] endPoints1 = new NgPoint[edgeList.Count];
			NgPoint[] endPoints2 = new NgPoint[edgeList.Count];
			for (int i = 0; i < edgeList.Count; i++)
			{
				endPoints1[i] = MirrorPoint(GetEndPoint1(edgeList[i]), inX, sum);
				endPoints2[i] = MirrorPoint(GetEndPoint2(edgeList[i]), inX, sum);
			}

			foreach (TVertex v in vertices)
			{
				VertexGeometry vg = mVertexGeometry[v];
				vg.Center = MirrorPoint(vg.Center, inX, sum);
			}

			for (int i = 0; i < edgeList.Count; i++)
			{
				TEdge e = edgeList[i];
				EdgeGeometry eg = mEdgeGeometry[e];
				eg.EndPoint1 = endPoints1[i] - mVertexGeometry[e.Vertex1].Origin;
				eg.EndPoint2 = endPoints2[i] - mVertexGeometry[e.Vertex2].Origin;
				for (int j = 0; j < eg.ControlPointCount; j++)
					eg.SetControlPoint(j, MirrorPoint(eg.GetControlPoint(j), inX, sum));
			}
		}

		private static NgPoint MirrorPoint(NgPoint p, bool inX, double sum)
		{
			return inX ? new NgPoint(sum - p.X, p.Y) : new NgPoint(p.X, sum - p.Y);
		}
	}
}
