/*
 * Keeps one geometry object per vertex and one per edge, in two dictionaries keyed by the graph's
 * own vertex and edge objects. Every query is a lookup in those dictionaries, so asking about an
 * item that is not in the layout throws from the lookup. Vertex geometry holds a box. Edge
 * geometry holds two end-point offsets, measured from the centres of the edge's two vertices, plus
 * a list of absolute control points; the path, bounding-box and transform methods all combine the
 * two in that way. LayoutUtilities builds a blank layout from a graph, and splits a graph and its
 * layout into one graph and one layout per connected component.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using i2.Notebook.NuGraph.Geometry;

namespace i2.Notebook.NuGraph.Layout
{
	/// <summary>
	/// Holds the geometry of the vertices and edges of a graph.
	/// </summary>
	public class Layout<TVertex, TEdge> where TEdge : Concepts.IEdge<TVertex>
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
		/// Constructor specifying which vertices and edges are in this layout.
		/// No specific geometry information is added.
		/// </summary>
		/// <param name="vertices"></param>
		/// <param name="edges"></param>
		public Layout(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges)
			: this()
		{
			// Every vertex and edge gets fresh default geometry; a duplicate in either sequence
			// just overwrites the same entry.
			foreach (TVertex v in vertices)
				AddVertex(v);

			foreach (TEdge e in edges)
				AddEdge(e);
		}

		/// <summary>
		/// Initialise this layout's data structures from another layout 
		/// by copying the data. The vertex and edge descriptors are
		/// however, <em>not</em> copied, rather the references to them
		/// in the supplied layout are added.
		/// </summary>
		/// <param name="layout"></param>
		public Layout(Layout<TVertex, TEdge> layout)
			: this()
		{
			// Each entry gets a new geometry object built from the source's, so later replacing an
			// entry through the indexer in one layout leaves the other layout's entry as it was.
			foreach (TVertex v in layout.Vertices)
				AddVertex(v, new VertexGeometry(layout.Geometry(v)));

			foreach (TEdge e in layout.Edges)
				AddEdge(e, new EdgeGeometry(layout.Geometry(e)));
		}

		/// <summary>
		/// Remove all vertices and edges from this layout.
		/// </summary>
		public void Clear()
		{
			mVertexGeometry.Clear();
			mEdgeGeometry.Clear();
		}

		/// <summary>
		/// Add a vertex with default geometry.
		/// </summary>
		/// <param name="v"></param>
		public void AddVertex(TVertex v)
		{
			AddVertex(v, new VertexGeometry());
		}

		public void AddVertex(TVertex v, VertexGeometry vg)
		{
			// Assigning through the indexer means adding a vertex that is already present replaces
			// its geometry instead of throwing.
			mVertexGeometry[v] = vg;
		}

		public void RemoveVertex(TVertex v)
		{
			// Only the vertex entry is removed; edges that touch it stay, and end-point or path
			// queries on those edges then fail on the vertex lookup.
			mVertexGeometry.Remove(v);
		}

		/// <summary>
		/// Add an edge with a null path, that is the edge path or routing is
		/// to be automatically calculated by the layout.
		/// </summary>
		/// <param name="e"></param>
		public void AddEdge(TEdge e)
		{
			AddEdge(e, new EdgeGeometry());
		}

		public void AddEdge(TEdge e, EdgeGeometry eg)
		{
			// Replaces any geometry already stored for the same edge.
			mEdgeGeometry[e] = eg;
		}

		public void RemoveEdge(TEdge e)
		{
			mEdgeGeometry.Remove(e);
		}

		/// <summary>
		/// Vertex count
		/// </summary>
		public int VertexCount { get { return mVertexGeometry.Count; } }

		/// <summary>
		/// The vertices in the layout.
		/// </summary>
		public IEnumerable<TVertex> Vertices { get { return mVertexGeometry.Keys; } }

		public bool ContainsVertex(TVertex v)
		{
			return mVertexGeometry.ContainsKey(v);
		}

		public VertexGeometry Geometry(TVertex v)
		{
			return mVertexGeometry[v];
		}

		public VertexGeometry this[TVertex v]
		{
			get { return mVertexGeometry[v]; }
			set { mVertexGeometry[v] = value; }
		}

		public int EdgeCount { get { return mEdgeGeometry.Count; } }

		public IEnumerable<TEdge> Edges { get { return mEdgeGeometry.Keys; } }

		public bool ContainsEdge(TEdge e)
		{
			return mEdgeGeometry.ContainsKey(e);
		}

		public EdgeGeometry Geometry(TEdge e)
		{
			return mEdgeGeometry[e];
		}

		public EdgeGeometry this[TEdge e]
		{
			get { return mEdgeGeometry[e]; }
			set { mEdgeGeometry[e] = value; }
		}

		public Point GetCentre(TVertex v)
		{
			return mVertexGeometry[v].Center;
		}

		public void SetCenter(TVertex v, Point pos)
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

		public Point GetEndPoint1(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			VertexGeometry vg = mVertexGeometry[e.Vertex1];

			// The stored end point is an offset from the vertex centre, so the absolute point
			// follows the vertex when it moves.
			return Point.Add(vg.Center, eg.EndPoint1);
		}

		public Point GetEndPoint2(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			VertexGeometry vg = mVertexGeometry[e.Vertex2];

			return Point.Add(vg.Center, eg.EndPoint2);
		}

		/// <summary>
		/// Returns the number of points describing the path of the edge.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public int PathPointCount(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			// The two end points plus the bends, so a straight edge gives 2.
			return eg.ControlPointCount + 2;
		}

		public List<Point> GetPathPoints(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			List<Point> pathPoints = new List<Point>(eg.ControlPointCount + 2);

			TVertex v = e.Vertex1;
			VertexGeometry vg = mVertexGeometry[v];
			// Path index 0 is the first end point, indices 1 to ControlPointCount are the control
			// points as stored, and the last index is the second end point; CompactEdgePath relies
			// on this numbering.
			pathPoints.Add(Point.Add(vg.Center, eg.EndPoint1));

			for (int i = 0; i < eg.ControlPointCount; i++)
				pathPoints.Add(eg.GetControlPoint(i));

			TVertex w = e.Vertex2;
			VertexGeometry wg = mVertexGeometry[w];
			pathPoints.Add(Point.Add(wg.Center, eg.EndPoint2));

			return pathPoints;
		}

		/// <summary>
		/// Returns the number of control points describing the path of the edge.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public int ControlPointCount(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			return eg.ControlPointCount;
		}

		public List<Point> GetControlPoints(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			return eg.GetControlPoints();
		}

		public Point GetControlPoint(TEdge e, int i)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			return eg.GetControlPoint(i);
		}

		public void SetControlPoint(TEdge e, int i, Point pos)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			eg.SetControlPoint(i, pos);
		}

		public void InsertControlPoint(TEdge e, int i, Point pos)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			eg.InsertControlPoint(i, pos);
		}

		public void AddControlPoint(TEdge e, Point pos)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			eg.AddControlPoint(pos);
		}

		public void RemoveControlPoint(TEdge e, int i)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			eg.RemoveControlPoint(i);
		}

		/// <summary>
		/// Convert the edge to a straight line.
		/// Removes all control points of an edge path and zeros
		/// the starting and end points.
		/// </summary>
		/// <param name="e"></param>
		public void ClearEdgePath(TEdge e)
		{
			EdgeGeometry eg = mEdgeGeometry[e];
			eg.ClearControlPoints();
			// Zero offsets put both ends of the edge at the centres of its vertices.
			eg.EndPoint1 = new Vector(0, 0);
			eg.EndPoint2 = new Vector(0, 0);
		}

		/// <summary>
		/// Convert every edge to a straight line. Clears all
		/// control points and zeros the starting and end points.
		/// </summary>
		public void ClearAllEdgePaths()
		{
			// Only the geometry objects change, not the dictionary, so enumerating it while
			// clearing is allowed.
			foreach (var pair in mEdgeGeometry)
				ClearEdgePath(pair.Key);
		}

		/// <summary>
		/// Where a sequence of control points are collinear, this method
		/// removes the middle points. This method does not ensure that routed edge
		/// paths avoid passing arbitrarily closely to vertices not in the path.
		/// </summary>
		public void CompactAllEdgePaths()
		{
			foreach (TEdge e in mEdgeGeometry.Keys)
				CompactEdgePath(e);
		}

		/// <summary>
		/// Where a sequence of control points are collinear, this method
		/// removes the middle point. This method does not ensure that routed edge
		/// paths avoid passing arbitrarily closely to vertices not in the path.
		/// <param name="e"></param>
		/// </summary>
		public void CompactEdgePath(TEdge e)
		{
			// Walks the path points three at a time: first is the last point kept, second is the
			// candidate, third is the next point. A collinear candidate is marked and first stays
			// put, so a straight run is judged against its start. Example: (0,0),(1,0),(2,0),(2,5)
			// marks (1,0), then keeps (2,0) because (2,5) turns away.
			List<Point> pathPoints = GetPathPoints(e);
			List<int> indices = new List<int>();
			int first = 0;
			int second = 1;
			for (int third = 2; third < pathPoints.Count; third++)
			{
				// Path index second maps to control point second - 1 because path index 0 is the
				// first end point; second never reaches either end, so end points are never
				// marked.
				if (PointsAreCollinear(pathPoints[first], pathPoints[second], pathPoints[third]))
					indices.Add(second - 1);
				else
					first = second;

				second = third;
			}
			if (indices.Count > 0)
			{
				EdgeGeometry eg = Geometry(e);

				// Removing from the highest index down keeps the lower marked indices valid.
				indices.Reverse();
				for (int i = 0; i < indices.Count; i++)
					eg.RemoveControlPoint(indices[i]);
			}
		}

		/// <summary>
		/// Check if the 3 points are colinear. The third point is compared with
		/// the line described by first and second points.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="q"></param>
		/// <param name="r"></param>
		/// <returns></returns>
		private bool PointsAreCollinear(Point p, Point q, Point r)
		{
			double a = q.X - p.X;
			double b = q.Y - p.Y;
			double c = r.X - p.X;
			double d = r.Y - p.Y;
			// A is the magnitude of the cross product of p→q and p→r, and B is the squared length
			// of p→r, so the tolerance grows with distance. Example: p(0,0), q(5,0.02), r(10,0)
			// gives A=0.2 and B=100, so the points count as collinear. If r equals p, both A and B
			// are 0 and the test passes.
			double A = Math.Abs(a * d - c * b);
			double B = Math.Abs(c * c + d * d);
			return (A <= 0.01 * B);
		}

		/// <summary>
		/// Return a bounding rectangle to all vertices and edges in the graph.
		/// </summary>
		/// <typeparam name="TGraph"></typeparam>
		/// <param name="g"></param>
		/// <returns></returns>
		public Rect BoundingBox<TGraph>(TGraph g)
			where TGraph : Concepts.IVertexListGraph<TVertex, TEdge>, 
				Concepts.IEdgeListGraph<TVertex, TEdge>
		{
			return BoundingBox(g.Vertices, g.Edges);
		}

		/// <summary>
		/// Return a bounding rectangle to all vertices and edges in the layout.
		/// </summary>
		/// <returns></returns>
		public Rect BoundingBox()
		{
			return BoundingBox(Vertices, Edges);
		}

		public Rect BoundingBox(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges)
		{
			// Starts from Rect.Empty and unions in each vertex box and each edge box.
			Rect boundingBox = Rect.Empty;
			foreach (TVertex v in vertices)
				boundingBox.Union(BoundingBox(v));

			foreach (TEdge e in edges)
				boundingBox.Union(BoundingBox(e));

			return boundingBox;
		}

		/// <summary>
		/// Return a bounding rectangle to the given vertex.
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public Rect BoundingBox(TVertex v)
		{
			VertexGeometry vg = mVertexGeometry[v];
			return vg.BoundingBox;
		}

		/// <summary>
		/// Return a bounding rectangle to the given edge.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public Rect BoundingBox(TEdge e)
		{
			// Covers only the end points and control points, that is, the corners of the polyline
			// through them.
			Point v1 = GetEndPoint1(e);
			Point v2 = GetEndPoint2(e);
			Rect result = new Rect(v1, v2);
			EdgeGeometry eg = mEdgeGeometry[e];
			for (int i = 0; i < eg.ControlPointCount; i++)
			{
				Point pt = eg.GetControlPoint(i);
				result.Union(pt);
			}
			return result;
		}

		/// <summary>
		/// Translate the whole layout by the given delta.
		/// <para>This method is useful when you want to move the 
		/// entire layout up, down, left or right by a fixed amount.
		/// </para>
		/// </summary>
		/// <param name="delta"></param>
		public void Translate(Vector delta)
		{
			Translate(Vertices, Edges, delta);
		}

		public void Translate(IEnumerable<TVertex> vertices, IEnumerable<TEdge> edges, Vector delta)
		{
			// Vertices move through Position. Edge end points are offsets from vertex centres and
			// follow without change, so only the absolute control points are shifted. The two
			// lists are moved independently of each other.
			foreach (TVertex v in vertices) {
				VertexGeometry vg = mVertexGeometry[v];
				vg.Position = Point.Add(vg.Position, delta);
			}
					
			foreach (TEdge e in edges) {
				EdgeGeometry eg = mEdgeGeometry[e];
				for (int i = 0; i < eg.ControlPointCount; i++) {
					Point control = eg.GetControlPoint(i);
					eg.SetControlPoint(i, Point.Add(control, delta));
				}
			}
		}

		/// <summary>
		/// Mirror the layout in the X axis within its bounding box.
		/// </summary>
		public void InvertX()
		{
			Rect boundingBox = BoundingBox();
			// Left + Right - x mirrors about the box's vertical centre line: with Left 10 and
			// Right 50, a centre at 20 goes to 40. The box is measured once, before anything
			// moves.
			double maxX = boundingBox.Right + boundingBox.Left;

			foreach (VertexGeometry vg in mVertexGeometry.Values)
				vg.CenterX = maxX - vg.CenterX;

			foreach (EdgeGeometry eg in mEdgeGeometry.Values) {
				// End points are offsets from the vertex centre, so mirroring only negates their
				// X, and the result is written back through the setter.
				Vector p = eg.EndPoint1;
				p.X = -1.0 * eg.EndPoint1.X;
				eg.EndPoint1 = p;
				Vector q = eg.EndPoint2;
				q.X = -1.0 * eg.EndPoint2.X;
				eg.EndPoint2 = q;

				for (int i = 0; i < eg.ControlPointCount; i++) {
					Point control = eg.GetControlPoint(i);
					control.X = maxX - control.X;
					eg.SetControlPoint(i, control);
				}
			}
		}

		/// <summary>
		/// Invert the layout in the Y axis. This method is useful for graphical systems
		/// whose coordinate systems' origin is in the top-left corner of the
		/// canvas rather than in the bottom left corner (which is the convention
		/// for the layout algorithms). As such a layout can be inverted so that
		/// this difference can be accounted for.
		/// </summary>
		public void InvertY()
		{
			Rect boundingBox = BoundingBox();
			// The same mirror as InvertX, taken about the horizontal centre line of the box.
			double maxY = boundingBox.Top + boundingBox.Bottom;

			foreach (VertexGeometry vg in mVertexGeometry.Values)
				vg.CenterY = maxY - vg.CenterY;

			foreach (EdgeGeometry eg in mEdgeGeometry.Values) {
				Vector p = eg.EndPoint1;
				p.Y = -1.0 * eg.EndPoint1.Y;
				eg.EndPoint1 = p;

				Vector q = eg.EndPoint2;
				q.Y = -1.0 * eg.EndPoint2.Y;
				eg.EndPoint2 = q;

				for (int i = 0; i < eg.ControlPointCount; i++) {
					Point control = eg.GetControlPoint(i);
					control.Y = maxY - control.Y;
					eg.SetControlPoint(i, control);
				}
			}
		}
	}

	public static class LayoutUtilities
	{
		/// <summary>
		/// Create a blank layout for arbitrary graph which
		/// has only its topology defined, not its geometry.
		/// </summary>
		/// <typeparam name="TGraph"></typeparam>
		/// <typeparam name="TVertex"></typeparam>
		/// <typeparam name="TEdge"></typeparam>
		/// <param name="g"></param>
		/// <returns></returns>
		public static Layout<TVertex, TEdge> CreateLayout<TGraph, TVertex, TEdge>(
			TGraph g)
			where TGraph : 
				Concepts.IVertexListGraph<TVertex, TEdge>,
				Concepts.IEdgeListGraph<TVertex, TEdge>
			where TEdge : Concepts.IEdge<TVertex>
		{
			// Every vertex of g gets zero-sized geometry at the origin, and every edge gets
			// default geometry.
			return new Layout<TVertex, TEdge>(g.Vertices, g.Edges);
		}

		/// <summary>
		/// Partition a graph that contains n-connected components into 
		/// n graphs such that each partitioned graph has only one connected component.
		/// </summary>
		/// <typeparam name="TGraph"></typeparam>
		/// <typeparam name="TVertex"></typeparam>
		/// <typeparam name="TEdge"></typeparam>
		/// <param name="g">the graph to be partitioned</param>
		/// <param name="layout">the layout of the graph to be partitioned</param>
		/// <param name="graphs">the output list of resulting graphs</param>
		/// <param name="layouts">the output list of resulting layouts</param>
		/// <param name="components"></param>
		/// <returns></returns>
		public static int ConnectedComponents<TGraph, TVertex, TEdge>(
			TGraph g, 
			Layout<TVertex, TEdge> layout,
			out List<Representations.UGraph<TVertex, TEdge>> graphs,
			out List<Layout<TVertex, TEdge>> layouts,
			out Dictionary<TVertex, int> components)
			where TGraph :
				Concepts.IVertexListGraph<TVertex, TEdge>,
				Concepts.IEdgeListGraph<TVertex, TEdge>,
				Concepts.IUndirectedAdjacencyListGraph<TVertex, TEdge>
			where TEdge : Concepts.IEdge<TVertex>
		{
			components = new Dictionary<TVertex, int>();
			// Fills components with a component number per vertex; the lists below are indexed by
			// it, so the numbers must run from 0 to n-1.
			int n = NuGraph.Algorithms.AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge>(g, components);
			
			graphs = new List<Representations.UGraph<TVertex, TEdge>>(n);
			layouts = new List<Layout<TVertex, TEdge>>(n);
			for (int i = 0; i < n; i++) {
				graphs.Add(new Representations.UGraph<TVertex, TEdge>(g.AllowParallelEdges));
				layouts.Add(new Layout<TVertex, TEdge>());
			}

			foreach (TVertex v in g.Vertices) {
				int index = components[v];
				graphs[index].AddVertex(v);
				// The same VertexGeometry object is stored in both the piece and the original
				// layout, so moving a vertex in a piece also moves it in the original.
				layouts[index][v] = layout[v];
			}
			foreach (TEdge e in g.Edges) {
				// Both ends of an edge lie in one component, so the edge goes with Vertex1's
				// component.
				int index = components[e.Vertex1];
				graphs[index].AddEdge(e);
				layouts[index][e] = layout[e];
			}

			return n;
		}
	}
}
