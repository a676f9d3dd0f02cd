/*
 * Animates the graph's layout from one copy of layout1 to one of layout2 over a fixed interval,
 * blending every vertex centre and edge control point on each frame. Both source layouts and the
 * animated Layout start as copies of the inputs, so the callers' layouts are not edited. Before
 * the loop, edges get extra control points until both sources have the same count per edge,
 * because the blend pairs points by index. Each frame calls OnIterationEnded. After a final blend
 * at factor 1.0, the padding that layout2 lacked is removed from Layout.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.Utilities;
using i2.Notebook.NuGraph.Algorithms.Utilities.Maths;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Miscellaneous
{
	public sealed class AnimatedLayoutAlgorithm<TGraph, TVertex, TEdge>
		: LayoutAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		Layout<TVertex, TEdge> mLayout1;

		Layout<TVertex, TEdge> mLayout2;

		/// <summary>
		/// Length of the animation in milliseconds of stopwatch time.
		/// </summary>
		double mAnimationInterval;

		bool mSmoothAnimation;

		/// <summary>
		/// Atan(-3) and Atan(3)-Atan(-3) normalise the arctangent curve used by Smoothing so that
		/// its output runs from 0 to 1.
		/// </summary>
		readonly double mSmoothShift;

		readonly double mSmoothScale;

		public AnimatedLayoutAlgorithm(
			TGraph g,
			Layout<TVertex, TEdge> layout1,
			Layout<TVertex, TEdge> layout2)
			: base(g, new Layout<TVertex, TEdge>(layout1))
		{
			mLayout1 = new Layout<TVertex, TEdge>(layout1);
			mLayout2 = new Layout<TVertex, TEdge>(layout2);
			mAnimationInterval = 3000.0;
			mSmoothAnimation = true;
			mSmoothShift = Math.Atan(-3);
			mSmoothScale = Math.Atan(3) - Math.Atan(-3);
		}

		public bool SmoothAnimation
		{
			get { return mSmoothAnimation; }
			set { mSmoothAnimation = value; }
		}

		protected override void InternalCompute()
		{
			DoSmoothAnimation();
		}

		private void DoSmoothAnimation()
		{
			Dictionary<TEdge, int> dummyCounts = AddDummyControlPoints();

			var s = System.Diagnostics.Stopwatch.StartNew();
			double startMillis = s.ElapsedMilliseconds;
			// The loop stops before the deadline, so the last step is the explicit
			// InterpolateLayouts(1.0) after it.
			double endMillis = startMillis + mAnimationInterval;

			double deltaMillis = 0;
			double currentMillis = s.ElapsedMilliseconds;
			while (currentMillis < endMillis - deltaMillis)
			{
				// Adding the previous frame's duration aims the factor at the time the frame will
				// be shown rather than when it is computed.
				double factor = (currentMillis + deltaMillis - startMillis) / mAnimationInterval;
				if (mSmoothAnimation)
				{
					factor = Smoothing(factor);
				}

				InterpolateLayouts(factor);

				OnIterationEnded(null);

				// Busy-waits until more than 10 ms have passed since this frame began, which caps
				// the frame rate and sets deltaMillis for the next prediction.
				do
				{
					deltaMillis = s.ElapsedMilliseconds - currentMillis;
				}
				while (deltaMillis <= 10);
				currentMillis += deltaMillis;
			}

			InterpolateLayouts(1.0);

			RemoveDummyControlPoints(dummyCounts);

			OnIterationEnded(null);
		}

		/// <summary>
		/// Maps [0,1] onto an S-curve, with input clamped to that range. For example, 0.5 gives
		/// xvalue 0 and Atan(0) = 0, so the result is (0 - Atan(-3)) / (2·Atan(3)) = 0.5, while
		/// values near the ends change slowly.
		/// </summary>
		private double Smoothing(double factor)
		{
			double shiftedFactor = factor;
			if (factor <= 0)
			{
				shiftedFactor = 0;
			}
			else if (factor >= 1)
			{
				shiftedFactor = 1;
			}
			else // ( factor > 0 && factor < 1 )
			{
				double xvalue = 6 * factor - 3;
				shiftedFactor = (Math.Atan(xvalue) - mSmoothShift) / mSmoothScale;
			}
			return shiftedFactor;
		}

		/// <summary>
		/// The control point count comes from the animated layout and is used as an index into both
		/// sources; after padding, all three have the same count per edge.
		/// </summary>
		private void InterpolateLayouts(double factor)
		{
			var g = VisitedGraph;
			var layout = Layout;

			double rFactor = 1 - factor;

			foreach (var v in g.Vertices)
			{
				var p1 = mLayout1.GetCentre(v);
				var p2 = mLayout2.GetCentre(v);

				double x = rFactor * p1.X + factor * p2.X;
				double y = rFactor * p1.Y + factor * p2.Y;

				layout.SetCenter(v, x, y);
			}

			foreach (var edge in g.Edges)
			{
				var layoutEdge = layout.Geometry(edge);
				int numControlPoints = layoutEdge.ControlPointCount;

				var edge1 = mLayout1.Geometry(edge);
				var edge2 = mLayout2.Geometry(edge);
				for (int i = 0; i < numControlPoints; ++i)
				{
					var p1 = edge1.GetControlPoint(i);
					var p2 = edge2.GetControlPoint(i);

					var x = rFactor * p1.X + factor * p2.X;
					var y = rFactor * p1.Y + factor * p2.Y;

					var p = new Point(x, y);
					layout.SetControlPoint(edge, i, p);
				}
			}
		}

		/// <summary>
		/// Adds dummy control points so that the geometry of the layouts of each
		/// edge contain the same number of control points. This is used in the
		/// animation showing the layout to make the animation smoother.
		/// </summary>
		/// <returns>For each edge, the number of control points to remove from
		/// the animated layout once the animation has finished.</returns>
		private Dictionary<TEdge, int> AddDummyControlPoints()
		{
			var dummyCountOnLayoutOne = new Dictionary<TEdge, int>();

			var g = VisitedGraph;
			var layout = Layout;

			foreach (var edge in g.Edges)
			{
				int controlPointCount1 = mLayout1.ControlPointCount(edge);
				int controlPointCount2 = mLayout2.ControlPointCount(edge);
				// When layout1 has fewer points, the animated Layout (a copy of layout1) is padded
				// as well. It then ends with exactly layout2's count, so nothing needs removing.
				// When layout1 has more, Layout already has that count and layout2's padding is
				// recorded for removal later.
				if (controlPointCount1 < controlPointCount2)
				{
					AddDummyControlPoints(controlPointCount2 - controlPointCount1, edge, mLayout1);
					AddDummyControlPoints(controlPointCount2 - controlPointCount1, edge, layout);
				}
				else if (controlPointCount1 > controlPointCount2)
				{
					AddDummyControlPoints(controlPointCount1 - controlPointCount2, edge, mLayout2);
					dummyCountOnLayoutOne[edge] = controlPointCount1 - controlPointCount2;
				}
			}
			return dummyCountOnLayoutOne;
		}

		/// <summary>
		/// Splits n duplicates between the two ends. With n = 3, one copy of end point 1 goes first
		/// and two copies of end point 2 go last, so the new points start or finish at an end of
		/// the edge.
		/// </summary>
		private void AddDummyControlPoints(int n, TEdge e, Layout<TVertex, TEdge> layout)
		{
			var layoutEdge = layout.Geometry(e);
			int frontCount = n / 2; // ( n / 2 ) = floor( n / 2 ).
			var p1 = layout.GetEndPoint1(e);
			int i;
			for (i = 0; i < frontCount; ++i)
			{
				layoutEdge.InsertControlPoint(0, p1);
			}

			int backCount = n - frontCount;
			var p2 = layout.GetEndPoint2(e);
			for (int j = 0; j < backCount; ++j)
			{
				layoutEdge.AddControlPoint(p2);
			}
		}

		private void RemoveDummyControlPoints(Dictionary<TEdge, int> dummyCounts)
		{
			foreach (var item in dummyCounts)
			{
				var edge = item.Key;
				int dummyCount = item.Value;
				
				RemoveDummyControlPoints(dummyCount, edge, Layout);
			}
		}

		/// <summary>
		/// Mirrors the split used when adding, with floor(n/2) points taken from the front and the
		/// rest from the back, so it removes exactly the points the padding added.
		/// </summary>
		private void RemoveDummyControlPoints(int n, TEdge e, Layout<TVertex, TEdge> layout)
		{
			var layoutEdge = layout.Geometry(e);
			int frontCount = n / 2; // i.e. floor( n / 2 ).
			for (int i = 0; i < frontCount; ++i)
			{
				layoutEdge.RemoveControlPoint(0);
			}

			int backCount = n - frontCount;
			for (int i = 0; i < backCount; ++i)
			{
				layoutEdge.RemoveControlPoint(layoutEdge.ControlPointCount - 1);
			}
		}
	}
}
