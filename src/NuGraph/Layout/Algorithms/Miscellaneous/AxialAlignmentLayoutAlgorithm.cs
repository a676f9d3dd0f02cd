/*
 * Rotates a whole layout about a centre so that the smallest bounding rectangle of its points
 * lines up with the axes, in landscape or portrait form. The centre is either a fixed vertex or a
 * degree-weighted centroid. The rectangle comes from the convex hull of vertex centres and edge
 * control points. The rectangle's angle is shifted by a quarter turn when its shape differs from
 * the requested orientation, and then every vertex centre and control point is rotated.
 * Cancellation is checked between steps, so a cancelled run leaves the layout unrotated.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.Utilities;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Geometry.Algorithms;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Miscellaneous
{
	public sealed class AxialAlignmentLayoutAlgorithm<TGraph, TVertex, TEdge>
		: LayoutAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private const double PI = Math.PI;

		bool mPortraitMode;

		bool mHasFixedVertex;

		TVertex mFixedVertex;

		Point mCentrePoint;

		List<Point> mHullPoints;

		public AxialAlignmentLayoutAlgorithm(TGraph visitedGraph, Layout<TVertex, TEdge> layout)
			: this(null, visitedGraph, layout)
		{
		}

		public AxialAlignmentLayoutAlgorithm(IComputationComponent host, TGraph visitedGraph, Layout<TVertex, TEdge> layout)
			: base(host, visitedGraph, layout)
		{
			mPortraitMode = false;
			mHasFixedVertex = false;
			mFixedVertex = default(TVertex);
			mCentrePoint = new Point(0, 0);
			mHullPoints = null;
		}

		public bool PortraitMode
		{
			get { return mPortraitMode; }
			set { mPortraitMode = value; }
		}

		public bool HasFixedVertex
		{
			get { return mHasFixedVertex; }
		}

		/// <summary>
		/// Setting a vertex also sets HasFixedVertex, and nothing in this class clears it again.
		/// </summary>
		public TVertex FixedVertex
		{
			get { return mFixedVertex; }
			set
			{
				mFixedVertex = value;
				mHasFixedVertex = true;
			}
		}

		protected override void InternalCompute()
		{
			DoRotatingCaliperAlignment();
		}

		private void DoRotatingCaliperAlignment()
		{
			var cm = Services.CancelManager;

			mCentrePoint = ComputeRotationalCentre();
			if (cm.IsCanceling) { return; }

			mHullPoints = ComputeConvexHull();
			if (cm.IsCanceling) { return; }

			var brAlgo = new BoundingRectangleAlgorithm(mHullPoints);
			brAlgo.Compute();
			double theta = brAlgo.RotationAngle;
			if (cm.IsCanceling) { return; }

			// The rectangle's extent decides its current shape; a square counts as portrait.
			var v = brAlgo.MaxPoint - brAlgo.MinPoint;
			bool targetIsPortraitExtent = v.X <= v.Y;
			theta = GetStandardisedRotation(theta, targetIsPortraitExtent);
			if (cm.IsCanceling) { return; }

			ApplyAlignmentRotation(theta);
		}

		private Point ComputeRotationalCentre()
		{
			// Just punt if the alignment is for a given vertex.
			if (mHasFixedVertex)
			{
				return Layout.GetCentre(mFixedVertex);
			}

			// Centre of rotation will be the centroid of the graph.

			var weightDictionary = AlgorithmUtilities.CreateDictionary(VisitedGraph.Vertices, 1.0);
			foreach (var edge in VisitedGraph.Edges)
			{
				weightDictionary[VisitedGraph.Source(edge)] += 1.0;
				weightDictionary[VisitedGraph.Target(edge)] += 1.0;
			}

			double totalWeight = 0;
			var centre = new Point(0, 0);
			foreach (var vertex in VisitedGraph.Vertices)
			{
				double weight = weightDictionary[vertex];

				totalWeight += weight;

				var position = Layout.GetCentre(vertex);
				centre.X += weight * position.X;
				centre.Y += weight * position.Y;
			}
			centre.X /= totalWeight;
			centre.Y /= totalWeight;

			return centre;
		}

		private List<Point> ComputeConvexHull()
		{
			var points = new List<Point>(VisitedGraph.VertexCount);
			foreach (var vertex in VisitedGraph.Vertices)
			{
				points.Add(Layout[vertex].Center);
			}

			foreach (var edge in VisitedGraph.Edges)
			{
				var geometry = Layout.Geometry(edge);
				for (int i = 0; i < geometry.ControlPointCount; ++i)
				{
					points.Add(geometry.GetControlPoint(i));
				}
			}

			var convexHull = GeometryUtilities.ConvexHull(points);
			return convexHull;
		}

		/// <summary>
		/// When the rectangle's shape differs from the requested mode, theta moves a quarter turn
		/// toward zero. For example, in landscape mode with a portrait extent, 0.3 becomes 0.3 -
		/// PI/2 ≈ -1.27.
		/// </summary>
		private double GetStandardisedRotation(double theta, bool portraitExtent)
		{
			// Convert from [-pi,+pi] back to [-pi/2,+pi/2].

			const double HALF_PI = PI / 2;

			var landscapeExtent = !portraitExtent;

			if (mPortraitMode)
			{
				if (landscapeExtent)
				{
					theta += (theta >= 0) ? -HALF_PI : +HALF_PI;
				}
			}
			else // !mPortraitMode.
			{
				if (portraitExtent)
				{
					theta += (theta <= 0) ? +HALF_PI : -HALF_PI;
				}
			}

			return theta;
		}

		/// <summary>
		/// Only vertex centres and control points are rotated; edge end points are left as they
		/// are.
		/// </summary>
		private void ApplyAlignmentRotation(double theta)
		{
			// Do point rotation about centre point.

			var rotateMatrix = Matrix.Identity;
			rotateMatrix.RotateAt(theta, mCentrePoint.X, mCentrePoint.Y);

			foreach (var vertex in VisitedGraph.Vertices)
			{
				Layout[vertex].Center = Point.Multiply(Layout[vertex].Center, rotateMatrix);
			}

			foreach (var edge in VisitedGraph.Edges)
			{
				var geometry = Layout.Geometry(edge);
				for (int i = 0; i < geometry.ControlPointCount; ++i)
				{
					geometry.SetControlPoint(i, Point.Multiply(geometry.GetControlPoint(i), rotateMatrix));
				}
			}
		}
	}
}
