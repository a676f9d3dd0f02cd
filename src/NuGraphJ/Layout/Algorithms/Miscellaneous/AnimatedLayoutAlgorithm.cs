/*
 * Animates a layout from a start arrangement to a target arrangement of the same graph, writing
 * each frame into the visited layout, a separate copy of the first layout. Before animating, edge
 * end points are recomputed on both input layouts. Every edge is then padded with duplicate
 * control points so both layouts have the same count per edge. Each link label's place is
 * converted to a fraction of its path length. Each frame blends vertex centres, control points and
 * label fractions by a time-based factor, recomputes end points and raises OnIterationEnded. A
 * final frame at factor 1 is followed by removal of padding the target layout did not have.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous
{
    //===========================================================================
    public sealed class AnimatedLayoutAlgorithm<TGraph, TVertex, TEdge> : 
        AnimatedLayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex> 
    //===========================================================================
    {
        /// <summary>
        /// Start and target copies made in the constructor; they are read for every frame and
        /// padded with dummy control points before the animation starts.
        /// </summary>
        private Layout<TVertex, TEdge> mLayout1;
        private Layout<TVertex, TEdge> mLayout2;
        /// <summary>
        /// Length of the animation in stopwatch milliseconds; the constructor fixes it at 3000 and
        /// nothing here changes it.
        /// </summary>
        private double mAnimationInterval;
        /// <summary>
        /// When false, the blend factor advances linearly with elapsed time instead of along the
        /// arctangent curve in Smoothing.
        /// </summary>
        private bool mSmoothAnimation;
        /// <summary>
        /// Smoothing maps atan over -3..+3 onto 0..1 by subtracting the shift and dividing by the
        /// scale.
        /// </summary>
        private readonly double mSmoothShift;
        private readonly double mSmoothScale;
        /// <summary>
        /// Label position as a fraction of path length for each LinkInfo of both input layouts;
        /// filled at the start of DoSmoothAnimation and set back to null at its end, so
        /// InterpolateLinkLabels can only run during an animation.
        /// </summary>
        private Dictionary<LinkInfo, double> mIntrinsicLabelPos;

        //-----------------------------------------------------------------------
        public AnimatedLayoutAlgorithm(TGraph visitedGraph, 
                                       Layout<TVertex, TEdge> layout1, 
                                       Layout<TVertex, TEdge> layout2) :
            this(visitedGraph, layout1, layout2, NgCancellationToken.None) { }
        //-----------------------------------------------------------------------
        public AnimatedLayoutAlgorithm(TGraph visitedGraph, 
                                       Layout<TVertex, TEdge> layout1, 
                                       Layout<TVertex, TEdge> layout2,
                                       NgCancellationToken cancelToken) : 
            base(visitedGraph, new Layout<TVertex, TEdge>(layout1), cancelToken) 
        //-----------------------------------------------------------------------
        {
            // The base class receives its own new Layout built from layout1 to hold the frames, so
            // writing frames does not move mLayout1, which stays the start of every blend.
            mLayout1 = new Layout<TVertex, TEdge>(layout1);
            mLayout2 = new Layout<TVertex, TEdge>(layout2);
            mAnimationInterval = 3000;
            mSmoothAnimation = true;
            mSmoothShift = Math.Atan(-3);            // -1.249
            mSmoothScale = Math.Atan(+3) - Math.Atan(-3); // 2.498
            mIntrinsicLabelPos = null;
        }

        //-----------------------------------------------------------------------
        public bool SmoothAnimation
        //-----------------------------------------------------------------------
        {
            get { return mSmoothAnimation; }
            set { mSmoothAnimation = value; }
        }
        //-----------------------------------------------------------------------
        protected override void InternalCompute()
        //-----------------------------------------------------------------------
        {
            DoSmoothAnimation();
        }

        //-----------------------------------------------------------------------
        private void DoSmoothAnimation()
        //-----------------------------------------------------------------------
        {
            // Recomputed on both layouts before padding and label measuring, which read end points
            // and path geometry from these layouts.
            SetEdgeEndPoints(mLayout1);
            SetEdgeEndPoints(mLayout2);

            // pad out layouts with dummy control points
            Dictionary<TEdge, int> dummyControlPointCounts = 
                                                    MakeLayoutsConformal();

            // measure the intrinsic positions of the link labels
            // and store them by linkinfo
            mIntrinsicLabelPos = GetIntrinsicLabelPositions();

            NgStopwatch sw = NgStopwatch.StartNew();
            double elapsedTime = sw.ElapsedMilliseconds;
            // Deadline for the animation, mAnimationInterval after the stopwatch started.
            double endTime = elapsedTime + mAnimationInterval;

            // Duration of the previous frame. It is added to the current time so each frame shows
            // where the animation will be when the next frame is drawn, and the loop stops once
            // that predicted time would reach endTime.
            double lastFrameTime = 0;
            double frameTime = sw.ElapsedMilliseconds;

            double factor;   
            for(; frameTime<endTime-lastFrameTime; frameTime += lastFrameTime) {
                // With elapsedTime 0 and frames of 20 ms, the first frame uses 0/3000 and the
                // second (20 + 20)/3000 ≈ 0.013; the last frame in the loop is the one whose
                // predicted time still falls before 3000.
                factor = (frameTime + lastFrameTime - elapsedTime) / 
                                                     mAnimationInterval;
                if(mSmoothAnimation) {
                    factor = Smoothing(factor);
                }
                InterpolateConformalLayouts(factor);
                OnIterationEnded(VisitedLayout);
                // Spins until more than 10 ms have passed since this frame began, so frames are at
                // least that far apart; the measured gap becomes lastFrameTime, and the loop
                // increment then moves frameTime to the current time.
                do {
                    lastFrameTime = sw.ElapsedMilliseconds - frameTime;
                } while(lastFrameTime <= 10);
            }

            // Forces the exact target arrangement whatever factor the timed loop stopped at.
            InterpolateConformalLayouts(1);
            // Must follow the final interpolation, which still needs matching counts; it trims
            // only edges whose start layout had more control points than the target.
            RemoveDummyControlPoints(dummyControlPointCounts);

            OnIterationEnded(VisitedLayout);
            // Releases the label table; InterpolateLinkLabels depends on it and is only called
            // above.
            mIntrinsicLabelPos = null;
        }

        //-----------------------------------------------------------------------
        private double Smoothing(double factor) 
        //-----------------------------------------------------------------------
        {
            // Values outside 0..1 are clamped. Inside, atan over -3..+3 gives an S curve that is
            // slow at both ends and fastest in the middle: 0.5 gives x = 0 and (0 + 1.249)/2.498 =
            // 0.5, while 0.25 gives x = -1.5 and (-0.983 + 1.249)/2.498 ≈ 0.107.
            double s = factor;
            if(factor <= 0) {
                s = 0;
            } else if(factor >= 1) {
                s = 1;
            } else {
                // generate a value from -3 to +3
                double x = 6 * factor - 3;
                // smooth over an overshooting range
                s = (Math.Atan(x) - mSmoothShift)/mSmoothScale;
            }
            return s;
        }

        //-----------------------------------------------------------------------
        private Dictionary<TEdge, int> MakeLayoutsConformal()
        //-----------------------------------------------------------------------
        {
            // Per edge, how many surplus points the visited layout carries beyond the target's
            // count, so they can be removed after the final frame.
            Dictionary<TEdge, int> dc = new Dictionary<TEdge, int>();

            TGraph visitedGraph = VisitedGraph;
            foreach(TEdge e in visitedGraph.Edges) {
                int c1 = mLayout1.ControlPointCount(e);
                int c2 = mLayout2.ControlPointCount(e);
                // When the start has fewer points, both mLayout1 and the visited layout (its copy)
                // are padded, which leaves the visited layout at the target's count, so nothing is
                // recorded. For example, c1 = 1 and c2 = 4 add three points to each.
                if(c1 < c2) {
                    AddDummyControlPoints(c2-c1, e, mLayout1);
                    AddDummyControlPoints(c2-c1, e, VisitedLayout);
                } else if(c1 > c2) {
                    AddDummyControlPoints(c1-c2, e, mLayout2);
                    dc[e] = c1-c2;
                }
            }
            return dc;
        }

        //-----------------------------------------------------------------------
        private void AddDummyControlPoints(int n, TEdge e, 
                                           Layout<TVertex, TEdge> layout)
        //-----------------------------------------------------------------------
        {
            // Pads with copies of the end points, adding zero-length segments at the ends of the
            // path. Half, rounded down, go at the front as copies of end point 1 and the rest at
            // the back as copies of end point 2, so n = 3 puts one at the front and two at the
            // back.
            EdgeGeometry eg = layout.Geometry(e);
                            
            int nhead = n / 2;
            NgPoint endPoint1 = layout.GetEndPoint1(e);
            int i;
            for(i=0; i<nhead; i++) {
                eg.InsertControlPoint(0, endPoint1);
            }
            int ntail = n - nhead;
            NgPoint endPoint2 = layout.GetEndPoint2(e);
            int j;
            for(j=0; j<ntail; j++) {
                eg.AddControlPoint(endPoint2);
            }
        }

        //-----------------------------------------------------------------------
        private void RemoveDummyControlPoints(
                              Dictionary<TEdge, int> dummyCounts)
        //-----------------------------------------------------------------------
        {
            foreach(KeyValuePair<TEdge, int> dc in dummyCounts) {
                TEdge e = dc.Key;
                int n = dc.Value;
                RemoveDummyControlPoints(n, e, VisitedLayout);
            }
        }

        //-----------------------------------------------------------------------
        private void RemoveDummyControlPoints(int n, TEdge e,
                                              Layout<TVertex, TEdge> layout)
        //-----------------------------------------------------------------------
        {
            // Mirrors the split in AddDummyControlPoints: n/2 from index 0 and the rest from the
            // end. For n = 3, one comes off the front and two off the back, which matches only
            // points added by that method with the same n.
            EdgeGeometry eg = layout.Geometry(e);
                            
            int nhead = n / 2;
            int i;
            for(i=0; i<nhead; i++) {
                eg.RemoveControlPoint(0);
            }
            int ntail = n - nhead;
            int j, jEnd;
            for(j=0, jEnd=ntail; j<jEnd; j++) {
                eg.RemoveControlPoint(eg.ControlPointCount - 1);
            }
        }

        //-----------------------------------------------------------------------
        private Dictionary<LinkInfo, double> GetIntrinsicLabelPositions()
        //-----------------------------------------------------------------------
        {
            // Links are paired by index: link l of the start edge with link l of the target edge.
            // The count comes from the start, so each target edge needs at least as many links.
            // Add throws if an equal LinkInfo key is already present.
            Dictionary<LinkInfo, double> dpos = new Dictionary<LinkInfo, double>();

            TGraph visitedGraph = VisitedGraph;
            EdgeGeometry eg1, eg2;
            double pathLength1, pathLength2;
            List<NgPoint> pathPoints1, pathPoints2;
            double s1, s2;
            int linkCount, l;
            LinkInfo linkInfo1, linkInfo2;
            foreach(TEdge e in visitedGraph.Edges) {
                eg1 = mLayout1.Geometry(e);
                pathLength1 = mLayout1.GetPathLength(e);
                pathPoints1 = mLayout1.GetPathPoints(e);
                eg2 = mLayout2.Geometry(e);
                pathLength2 = mLayout2.GetPathLength(e);
                pathPoints2 = mLayout2.GetPathPoints(e);
                linkCount = eg1.LinkCount;
                for(l=0; l<linkCount; l++) {
                    linkInfo1 = eg1.GetLink(l);
                    s1 = SegPosToIntrinsic(linkInfo1, pathPoints1, pathLength1);
                    dpos.Add(linkInfo1, s1);
                    linkInfo2 = eg2.GetLink(l);
                    s2 = SegPosToIntrinsic(linkInfo2, pathPoints2, pathLength2);
                    dpos.Add(linkInfo2, s2);
                }
            }
            return dpos;
        }

        //-----------------------------------------------------------------------
        private double SegPosToIntrinsic(LinkInfo linkInfo, 
                                         List<NgPoint> pathPoints, 
                                         double pathLength)
        //-----------------------------------------------------------------------
        {
            // Converts a segment index plus a 0..100 percentage along that segment into a distance
            // from the path start, divided by the path length.
            int lseg = linkInfo.LabelSegment;
            int lpos = linkInfo.LabelPos;  // in range from 0..100
            double s = 0;   // default is the start of the path
            int i, iend;
            for(i=1, iend=pathPoints.Count; i<iend; i++) {
                NgPoint p1 = pathPoints[i-1];
                NgPoint p2 = pathPoints[i];
                double segLen = (p2-p1).Length;
                // Segment i-1 is the label's segment once i exceeds lseg; lpos percent of it is
                // added and the walk stops, while earlier segments count whole. With points (0,0),
                // (10,0), (10,10), lseg 1 and lpos 50, s = 10 + 5 = 15, and a path length of 20
                // gives 0.75.
                if(i > lseg) {
                    s += segLen*(lpos/100.0);
                    break;
                }
                s += segLen;
            }
            // A zero path length leaves s unscaled instead of dividing by zero. An lseg past the
            // last segment yields the sum of all segment lengths.
            if(pathLength > 0) {
                s /= pathLength;
            }
            return s;
        }

        //-----------------------------------------------------------------------
        private void InterpolateConformalLayouts(double factor)
        //-----------------------------------------------------------------------
        {
            // The weights sum to 1, so every blended value lies between start and target: factor
            // 0.25 takes 75% of the start and 25% of the target.
            double w1 = 1 - factor;
            double w2 = factor;

            InterpolateVertexPositions(w1, w2);
            InterpolateEdgeControlPoints(w1, w2);
            // End points depend on the new centres and control points, and label placement
            // measures the path from the end points, so this order must be kept.
            SetEdgeEndPoints(VisitedLayout);
            InterpolateLinkLabels(w1, w2);
        }

        //-----------------------------------------------------------------------
        private void InterpolateVertexPositions(double w1, double w2)
        //-----------------------------------------------------------------------
        {
            TGraph visitedGraph = VisitedGraph;
            foreach(TVertex v in visitedGraph.Vertices) {
                NgPoint c1 = mLayout1.GetCentre(v);
                NgPoint c2 = mLayout2.GetCentre(v);
                double x = w1 * c1.X + w2 * c2.X;
                double y = w1 * c1.Y + w2 * c2.Y;
                VisitedLayout.SetCenter(v, x, y);
            }
        }

        //-----------------------------------------------------------------------
        private void InterpolateEdgeControlPoints(double w1, double w2)
        //-----------------------------------------------------------------------
        {
            TGraph visitedGraph = VisitedGraph;
            foreach(TEdge e in visitedGraph.Edges) {
                EdgeGeometry eg = VisitedLayout.Geometry(e);
                // The index runs to the visited layout's count. Because the visited layout started
                // with the start layout's counts, after MakeLayoutsConformal that count equals
                // both padded inputs. Without the padding, GetControlPoint would be asked for
                // indices a layout lacks.
                int controlPointCount = eg.ControlPointCount;

                EdgeGeometry eg1 = mLayout1.Geometry(e);
                EdgeGeometry eg2 = mLayout2.Geometry(e);

                int i;
                for(i=0; i<controlPointCount; i++) {
                    NgPoint cp1 = eg1.GetControlPoint(i);
                    NgPoint cp2 = eg2.GetControlPoint(i);
                    double x = w1 * cp1.X + w2 * cp2.X;
                    double y = w1 * cp1.Y + w2 * cp2.Y;
                    NgPoint cp = new NgPoint(x, y);
                    VisitedLayout.SetControlPoint(e, i, cp);
                }
            }
        }

        //-----------------------------------------------------------------------
        private void SetEdgeEndPoints(Layout<TVertex, TEdge> layout)
        //-----------------------------------------------------------------------
        {
            TGraph visitedGraph = VisitedGraph;
            foreach(TEdge e in visitedGraph.Edges) {
                SetEdgeEndPoints(e, layout);
            }
        }

        //-----------------------------------------------------------------------
        private void SetEdgeEndPoints(TEdge e, Layout<TVertex, TEdge> layout)
        //-----------------------------------------------------------------------
        {
            // End points are stored as offsets from each vertex's origin. Both are reset to zero
            // first, which is the value kept at an icon end whose other end is a box.
            EdgeGeometry eg = layout[e];
            VertexGeometry vg1 = layout[e.Vertex1];
            VertexGeometry vg2 = layout[e.Vertex2];

            eg.EndPoint1 = new NgVector(0, 0);
            eg.EndPoint2 = new NgVector(0, 0);

            // Between two icons, each end aims at its nearest path point: the first or last
            // control point, or the other vertex's origin when there are none. The offset is where
            // that direction meets the icon's bounding box.
            if(vg1.Type == VertexType.Icon && vg2.Type == VertexType.Icon) {
                NgPoint p;
                if(eg.ControlPointCount == 0) {
                    p = vg2.Origin;
                } else {
                    p = eg.GetControlPoint(0);
                }
                eg.EndPoint1 = GetPointIconContactPoint(p, vg1);

                if(eg.ControlPointCount == 0) {
                    p = vg1.Origin;
                } else {
                    p = eg.GetControlPoint(eg.ControlPointCount-1);
                }
                eg.EndPoint2 = GetPointIconContactPoint(p, vg2);
            } else if(vg1.Type == VertexType.Icon && vg2.Type == VertexType.Box) {
                eg.EndPoint1 = new NgVector(0, 0);

                NgPoint p;
                if(eg.ControlPointCount == 0) {
                    p = vg1.Origin;
                } else {
                    p = eg.GetControlPoint(eg.ControlPointCount-1);
                }

                NgRect r = vg2.BoundingBox;
                NgPoint p2 = GetPointRectContactPoint(p, r);
                eg.EndPoint2 = p2 - vg2.Origin;
            } else if(vg1.Type == VertexType.Box && vg2.Type == VertexType.Icon) {
                eg.EndPoint2 = new NgVector(0, 0);

                NgPoint p;
                if(eg.ControlPointCount == 0) {
                    p = vg2.Origin;
                } else {
                    p = eg.GetControlPoint(0);
                }
                NgRect r = vg1.BoundingBox;
                NgPoint p2 = GetPointRectContactPoint(p, r);
                eg.EndPoint1 = p2 - vg1.Origin;
            } else {
                if(eg.ControlPointCount > 0) {
                    NgPoint cp1 = eg.GetControlPoint(0);
                    NgPoint p2 = GetPointRectContactPoint(cp1, vg1.BoundingBox);
                    eg.EndPoint1 = p2 - vg1.Origin;

                    NgPoint cpn = eg.GetControlPoint(eg.ControlPointCount-1);
                    NgPoint p1 = GetPointRectContactPoint(cpn, vg2.BoundingBox);
                    eg.EndPoint2 = p1 - vg2.Origin;
                } else {
                    NgTuple<NgPoint, NgPoint> pp = 
                            GetRectRectContactPoints(vg1.BoundingBox, 
                                                     vg2.BoundingBox);
                    eg.EndPoint1 = pp.Item1 - vg1.Origin;
                    eg.EndPoint2 = pp.Item2 - vg2.Origin;
                }
            }
        }

        //-----------------------------------------------------------------------
        private NgVector GetPointIconContactPoint(NgPoint p, 
                                                  VertexGeometry vg)
        //-----------------------------------------------------------------------
        {
            // move to relative coords
            NgPoint centre = vg.Origin;
            // Works relative to the vertex origin, so the ray from the origin through p is scaled
            // until it reaches a box edge, and the hit is already the offset stored as an end
            // point.
            double X = p.X - centre.X;
            double Y = p.Y - centre.Y;

            NgRect rect = vg.BoundingBox;
            double x1 = rect.Left - centre.X;
            double x2 = rect.Right - centre.X;
            double y1 = rect.Top - centre.Y;
            double y2 = rect.Bottom - centre.Y;

            NgVector v = new NgVector();
            // Y <= 0 aims toward Top (y1), otherwise toward Bottom (y2). That horizontal edge is
            // tried first; if the ray misses it, the left or right edge is picked by the sign of
            // X. If p equals the origin, both tests reject it and v stays zero.
            if(Y <= 0) {
                if(!IntersectWithHorizontalSegment(X, Y, y1, x1, x2, out v)) {
                    if(X <= 0) {
                        IntersectWithVerticalSegment(X, Y, x1, y1, y2, out v);
                    } else {
                        IntersectWithVerticalSegment(X, Y, x2, y1, y2, out v);
                    }
                }
            } else {
                if(!IntersectWithHorizontalSegment(X, Y, y2, x1, x2, out v)) {
                    if(X <= 0) {
                        IntersectWithVerticalSegment(X, Y, x1, y1, y2, out v);
                    } else {
                        IntersectWithVerticalSegment(X, Y, x2, y1, y2, out v);
                    }
                }
            }
            return v;
        }

        //-----------------------------------------------------------------------
        private bool IntersectWithHorizontalSegment(double X, double Y, 
                                                    double y,
                                                    double x1, double x2, 
                                                    out NgVector v)
        //-----------------------------------------------------------------------
        {
            // v stays zero unless a hit is found. A ray with |Y| below 1e-6 is treated as level
            // and rejected, leaving the side edges to catch it.
            v = new NgVector(0, 0);

            // horizontal cut-line -y = (Y/Z)*x
            // solve for x0 = -y*Z/Y, find t, check for belongingness into 
            // [0, 1]
            if(Math.Abs(Y) < 1e-06) return false;

            bool success = false;
            // t scales (X, Y) so the ray reaches height y, and t < 0 means that edge is behind the
            // ray. w locates the hit x0 along x1..x2 and must lie in 0..1. Example: X 2, Y -4, y
            // -2, x1 -3, x2 3 give t 0.5, x0 1, w 4/6 and v (1, -2).
            double t = y / Y;
            if(t >= 0) {
                double x0 = X * t;
                // interpolation
                double w = (x0 - x1) / (x2 - x1);
                if(w >= 0 && w <= 1) {
                    v.X = (1-w)*x1 + w*x2;
                    v.Y = y;
                    success = true;
                }
            }
            return success;
        }

        //-----------------------------------------------------------------------
        private bool IntersectWithVerticalSegment(double X, double Y,
                                                  double x,
                                                  double y1, double y2,
                                                  out NgVector v)
        //-----------------------------------------------------------------------
        {
            v = new NgVector(0, 0);

            // vertical cut-line x = (X/Z)*-y
            // solve for y = x*Z/X, find t, check for belongingness into [0, 1]
            if(Math.Abs(X) < 1e-06) return false;

            bool success = false;
            // Same method with the axes swapped: t scales the ray to reach x, and w locates y0
            // along y1..y2. Example: X 4, Y 1, x 2, y1 -2, y2 2 give t 0.5, y0 0.5, w 0.625 and v
            // (2, 0.5).
            double t = x / X;
            if(t >= 0) {
                double y0 = Y * t;
                // interpolation
                double w = (y0 - y1) / (y2 - y1);
                if(w >= 0 && w <= 1) {
                    v.X = x;
                    v.Y = (1-w)*y1 + w*y2;
                    success = true;
                }
            }
            return success;
        }

        //-----------------------------------------------------------------------
        private NgPoint GetPointRectContactPoint(NgPoint p, NgRect rect)
        //-----------------------------------------------------------------------
        {
            // Clamps p onto the rectangle axis by axis, which gives the nearest boundary point
            // when p lies outside. With rect (0,0,10,10), (15,5) gives (10,5) and (-2,-3) gives
            // the corner (0,0).
            double x = p.X;
            double y = p.Y;
            double x1 = rect.Left;
            double y1 = rect.Top;
            double x2 = x1 + rect.Width;
            double y2 = y1 + rect.Height;
            // Stays true only when neither coordinate was clamped, meaning p is strictly inside.
            // Then y snaps to Top and x is kept, so (5,5) gives (5,0).
            bool outside = true;
            if(x <= x1) {
                x = x1;
                outside = false;
            } else if(x >= x2) {
                x = x2;
                outside = false;
            }
            if(y <= y1) {
                y = y1;
                outside = false;
            } else if(y >= y2) {
                y = y2;
                outside = false;
            }
            // if all of the values are inside the rectangle
            // choose the top face is the default
            if(outside) y = y1;
            return new NgPoint(x, y);
        }

        //-----------------------------------------------------------------------
        private NgTuple<NgPoint, NgPoint> GetRectRectContactPoints(NgRect rect1, 
                                                                   NgRect rect2)
        //-----------------------------------------------------------------------
        {
            // Returns absolute points, p1 on rect1 and p2 on rect2; the caller subtracts each
            // vertex origin.
            double x1_1 = rect1.Left;
            double y1_1 = rect1.Top;
            double x2_1 = x1_1 + rect1.Width;
            double y2_1 = y1_1 + rect1.Height;
            double x1_2 = rect2.Left;
            double y1_2 = rect2.Top;
            double x2_2 = x1_2 + rect2.Width;
            double y2_2 = y1_2 + rect2.Height;
            NgPoint p1, p2;

            if(y2_2 < y1_1) {           //  2 ABOVE 1 (or: 1 BELOW 2)

              // Diagonal neighbours join their nearest corners. Otherwise both points share x at
              // the middle of the overlapping x range: rect1 x 0..10 and rect2 x 6..20 give x = 8.
              if (x2_2 < x1_1) {
                p1 = new NgPoint(x1_1, y1_1);
                p2 = new NgPoint(x2_2, y2_2);
              } else if (x1_2 > x2_1) {
                p1 = new NgPoint(x2_1, y1_1);
                p2 = new NgPoint(x1_2, y2_2);
              } else {
                double x = 0.5 * (Math.Max(x1_1, x1_2) + Math.Min(x2_1, x2_2));
                p1 = new NgPoint(x, y1_1);
                p2 = new NgPoint(x, y2_2);
              }
            } else if (y1_2 > y2_1) { //  2 BELOW 1 (or: 1 ABOVE 2)

              if (x2_2 < x1_1) {
                p1 = new NgPoint(x1_1,y2_1);
                p2 = new NgPoint(x2_2, y1_2);
              } else if (x1_2 > x2_1) {
                p1 = new NgPoint(x2_1, y2_1);
                p2 = new NgPoint(x1_2, y1_2);
              } else {
                double x = 0.5*(Math.Max(x1_1, x1_2) + Math.Min(x2_1, x2_2));
                p1 = new NgPoint(x, y2_1);
                p2 = new NgPoint(x, y1_2);
              }
            } else if (x2_2 < x1_1) { //  2 TO THE LEFT OF 1 (AND NOT ABOVE, 
                                      //          NOT BELOW) (or: 1 RIGHT OF 2)
              double y = 0.5 * (Math.Min(y2_1, y2_2) + Math.Max(y1_1, y1_2));
              // Side by side, both points share y at the middle of the overlapping y range, on the
              // facing vertical edges.
              p1 = new NgPoint(x1_1, y);
              p2 = new NgPoint(x2_2, y);
            } else if (x1_2 > x2_1) { // 2 TO THE RIGHT OF 1 (AND NOT ABOVE, 
                                      //          NOT BELOW) (or: 1 LEFT OF 2)
              double y = 0.5*(Math.Min(y2_1,y2_2) + Math.Max(y1_1,y1_2));
              p1 = new NgPoint(x2_1, y);
              p2 = new NgPoint(x1_2, y);
            } else {                           // RECTANGLES OVERLAP!
              // Overlapping boxes are joined at the middle of their common x range, on each box's
              // Top edge.
              double x = 0.5 * (Math.Max(x1_1, x1_2) + Math.Min(x2_1, x2_2));
              p1 = new NgPoint(x, y1_1);
              p2 = new NgPoint(x, y1_2);
            }
            return NgTuple.Create(p1, p2);
        }

        //-----------------------------------------------------------------------
        private void InterpolateLinkLabels(double w1, double w2)
        //-----------------------------------------------------------------------
        {
            // Blended label fractions are mapped onto the visited layout's current path, so each
            // label keeps its relative distance along an edge while the control points move.
            TGraph visitedGraph = VisitedGraph;
            EdgeGeometry eg1, eg2, eg;
            double[] cusumArray;
            int linkCount, l;
            LinkInfo linkInfo1, linkInfo;
            double s1, s2, s;
            LinkInfo linkInfo2;
            foreach(TEdge e in visitedGraph.Edges) {
                eg1 = mLayout1.Geometry(e);
                eg2 = mLayout2.Geometry(e);
                eg = VisitedLayout.Geometry(e);

                // compute a running sum of the lengths of the segments between
                // successive path points of this edge.  This can be used to
                // find the segment and position of each link label as a
                // function of intrinsic (i.e. path-length, independent of 
                // block size) parameterisation.
                cusumArray = GetPathCusumArray(e);

                // Uses the visited layout's link count and looks up link l of both input layouts.
                // Each must have an entry in mIntrinsicLabelPos, or the indexer throws.
                linkCount = eg.LinkCount;
                for(l=0; l<linkCount; l++) {
                    linkInfo1 = eg1.GetLink(l);
                    s1 = mIntrinsicLabelPos[linkInfo1];
                    linkInfo2 = eg2.GetLink(l);
                    s2 = mIntrinsicLabelPos[linkInfo2];
                    s = w1 * s1 + w2 * s2;
                    linkInfo = eg.GetLink(l);
                    SetLabelPositionFromIntrinsic(s, cusumArray, linkInfo);
                }
            }
        }

        //-----------------------------------------------------------------------
        private double[] GetPathCusumArray(TEdge e)
        //-----------------------------------------------------------------------
        {
            EdgeGeometry eg = VisitedLayout.Geometry(e);
            int controlPointCount = eg.ControlPointCount;
            // One entry per path point: end point 1, each control point, then end point 2, hence
            // count + 2. All entries are divided by the total so the last is 1. Example: (0,0),
            // (3,4), (3,10) give lengths 5 and 6 and the array [0, 5/11, 1].
            double[] cusum = new double[controlPointCount + 2];

            NgPoint cp = VisitedLayout.GetEndPoint1(e);
            cusum[0] = 0;
            for(int i=0, iEnd=controlPointCount; i<=iEnd; i++) {
                NgPoint cp2;
                if(i < controlPointCount) {
                    cp2 = eg.GetControlPoint(i);
                } else {
                    cp2 = VisitedLayout.GetEndPoint2(e);
                }
                double segLen = (cp2 - cp).Length;
                cusum[i+1] = cusum[i] + segLen;
                cp = cp2;
            }
            double cpl = cusum[controlPointCount+1];
            for(int i=0; i<cusum.Length; i++) {
                cusum[i] /= cpl;
            }
            return cusum;
        }

        //-----------------------------------------------------------------------
        private void SetLabelPositionFromIntrinsic(double s, 
                                                   double[] cusumArray, 
                                                   LinkInfo linkInfo)
        //-----------------------------------------------------------------------
        {
            // The defaults cover s at or past the end: the last segment at 100. Otherwise the
            // first cumulative value above s ends the label's segment, and the remainder becomes a
            // rounded percentage. With [0, 0.4545, 1] and s 0.75: segment 1, (0.75 -
            // 0.4545)/0.5455 ≈ 0.54, so LabelPos is 54.
            int lpos = 100;
            int lseg = cusumArray.Length - 2;
            for(int i=1, iEnd = cusumArray.Length; i < iEnd; i++) {
                if(s < cusumArray[i]) {
                    lseg = i-1;
                    double pos = (s - cusumArray[i-1]) / 
                                              (cusumArray[i] - cusumArray[i-1]);
                    lpos = (int) Math.Round(100 * pos);
                    break;
                }
            }
            linkInfo.LabelSegment = lseg;
            linkInfo.LabelPos = lpos;

        }

    }
}
