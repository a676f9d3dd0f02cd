/*
 * Rotates a whole layout about one pivot so that the smallest bounding rectangle of its vertex
 * centres and edge control points lines up with the axes. The rectangle ends up wider than tall by
 * default, or taller than wide in portrait mode. The pivot is a fixed vertex's centre when one was
 * set, otherwise a degree-weighted mean of vertex centres. The convex hull of the points goes to
 * BoundingRectangleAlgorithm, whose angle gets a quarter turn when the rectangle's orientation
 * differs from the requested one. The result is then applied to every centre and control point.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Geometry.Algorithms;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Geometry;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous
{
    //===========================================================================
    public sealed class AxialAlignmentLayoutAlgorithm<TGraph, TVertex, TEdge> 
        : LayoutAlgorithmBase<TGraph, TVertex, TEdge> 
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex> 
    //===========================================================================
    {
        private const double PI = Math.PI;

        private bool mPortraitMode;
        private bool mHasFixedVertex;
        /// <summary>
        /// Set through FixedVertex, which also sets mHasFixedVertex; nothing here clears that flag
        /// again.
        /// </summary>
        private TVertex mFixedVertex;
        private NgPoint mCentrePoint;
        /// <summary>
        /// Hull of the layout's points from the most recent compute.
        /// </summary>
        private List<NgPoint> mHullPoints;

        //-----------------------------------------------------------------------
        public AxialAlignmentLayoutAlgorithm(TGraph visitedGraph, 
                                             Layout<TVertex, TEdge> layout) :
            this(visitedGraph, layout, NgCancellationToken.None) { }
        //-----------------------------------------------------------------------
        public AxialAlignmentLayoutAlgorithm(TGraph visitedGraph, 
                                             Layout<TVertex, TEdge> layout, 
                                             NgCancellationToken cancelToken) : 
            base(visitedGraph, layout, cancelToken) 
        //-----------------------------------------------------------------------
        {
            mPortraitMode = false;
            mHasFixedVertex = false;
            mFixedVertex = default(TVertex);
            mCentrePoint = new NgPoint(0.0, 0.0);
            mHullPoints = null;
        }

        //-----------------------------------------------------------------------
        public bool PortraitMode
        //-----------------------------------------------------------------------
        {
            get { return mPortraitMode; }
            set { mPortraitMode = value; }
        }

        //-----------------------------------------------------------------------
        public bool HasFixedVertex
        //-----------------------------------------------------------------------
        {
            get { return mHasFixedVertex; }
        }

        //-----------------------------------------------------------------------
        public TVertex FixedVertex
        //-----------------------------------------------------------------------
        {
            get { return mFixedVertex; }
            set { 
                mFixedVertex = value; 
                mHasFixedVertex = true; 
            }
        }

        //-----------------------------------------------------------------------
        protected override void InternalCompute()
        //-----------------------------------------------------------------------
        {
            DoRotatingCaliperAlignment();
        }

        //-----------------------------------------------------------------------
        private void DoRotatingCaliperAlignment()
        //-----------------------------------------------------------------------
        {
            // Cancellation is checked between steps, and only the last step changes the layout, so
            // a cancelled run leaves it as it was.
            mCentrePoint = ComputeRotationalCentre();
            ThrowIfCancellationRequested();

            mHullPoints = ComputeConvexHull();
            ThrowIfCancellationRequested();

            BoundingRectangleAlgorithm bra = 
                    new BoundingRectangleAlgorithm(mHullPoints);
            bra.Compute();
            double theta = bra.RotationAngle;
            ThrowIfCancellationRequested();

            NgVector v = NgPoint.Subtract(bra.MaxPoint, bra.MinPoint);
            // A rectangle whose x extent is no more than its y extent counts as portrait, so a
            // square does too.
            bool portraitExtent = (v.X <= v.Y);
            theta = GetStandardisedRotation(theta, portraitExtent);
            ThrowIfCancellationRequested();

            ApplyAlignmentRotation(theta);
        }

        //-----------------------------------------------------------------------
        private NgPoint ComputeRotationalCentre()
        //-----------------------------------------------------------------------
        {
            if(HasFixedVertex) {
                return VisitedLayout.GetCentre(mFixedVertex);
            }

            Dictionary<TVertex, double> dv;

            TGraph vg = VisitedGraph;
            // Each vertex starts at weight 1 and gains 1 per edge end on it; a self-loop adds 2.
            // For edges A-B and A-C with A (0,0) weight 3, B (4,0) weight 2 and C (0,4) weight 2,
            // the pivot is (8/7, 8/7) ≈ (1.14, 1.14).
            dv = NgCollectionUtilities.CreateDictionary<TVertex, double>(vg.Vertices, 1.0);
            TGraph visitedGraph = VisitedGraph;
            foreach(TEdge e in visitedGraph.Edges) {
                TGraph vg2 = VisitedGraph;
                TVertex v1 = vg2.Source(e);
                dv[v1] = dv[v1] + 1;
                TGraph visitedGraph2 = VisitedGraph;
                TVertex v2 = visitedGraph2.Target(e);
                dv[v2] = dv[v2] + 1;
            }

            double n = 0;
            NgPoint c = new NgPoint(0, 0);
            TGraph visitedGraph3 = VisitedGraph;
            foreach(TVertex v in visitedGraph3.Vertices) {
                double w = dv[v];
                n += w;
                NgPoint vc = VisitedLayout.GetCentre(v);
                c.X += w * vc.X;
                c.Y += w * vc.Y;
            }
            c.X /= n;
            c.Y /= n;
            return c;
        }

        //-----------------------------------------------------------------------
        private List<NgPoint> ComputeConvexHull()
        //-----------------------------------------------------------------------
        {
            // make a list of the centres of vertices and control points of edges
            List<NgPoint> points;
            TGraph visitedGraph = VisitedGraph;
            // Vertex centres and control points only; edge end points are not part of the hull.
            points = new List<NgPoint>(visitedGraph.VertexCount);
            TGraph visitedGraph2 = VisitedGraph;
            foreach(TVertex v in visitedGraph2.Vertices) {
                points.Add(VisitedLayout[v].Center);
            }
            TGraph visitedGraph3 = VisitedGraph;
            foreach(TEdge e in visitedGraph3.Edges) {
                EdgeGeometry eg = VisitedLayout.Geometry(e);
                for(int i=0; i<eg.ControlPointCount; i++) {
                    points.Add(eg.GetControlPoint(i));
                }
            }

            // perform a convex hull computation on this list of points
            List<NgPoint> hullPoints = GeometryUtilities.ConvexHull(points);
            return hullPoints;
        }

        //-----------------------------------------------------------------------
        private double GetStandardisedRotation(double theta, 
                                               bool portraitExtent)
        //-----------------------------------------------------------------------
        {
            // A quarter turn swaps width and height. It is applied only when the rectangle's
            // orientation differs from the requested one, subtracting for positive angles and
            // adding otherwise. In landscape mode with a portrait rectangle, 0.3 becomes 0.3 -
            // 1.571 = -1.271.
            double halfPI = 0.5 * PI;
            bool negate = !portraitExtent;
            if(mPortraitMode) {
                if(negate) {
                    theta += (theta >= 0) ? -halfPI : +halfPI;
                }
            } else {
                if(portraitExtent) {
                    theta += (theta <= 0) ? halfPI : -halfPI;
                }
            }
            return theta;
        }

        //-----------------------------------------------------------------------
        private void ApplyAlignmentRotation(double theta)
        //-----------------------------------------------------------------------
        {
            // The same rotation about mCentrePoint is applied to every vertex centre and every
            // control point.
            NgMatrix m = NgMatrix.Identity;
            m.RotateAt(theta, mCentrePoint.X, mCentrePoint.Y);
            TGraph visitedGraph = VisitedGraph;
            foreach(TVertex v in visitedGraph.Vertices) {
                VisitedLayout[v].Center = NgPoint.Multiply(VisitedLayout[v].Center, m);
            }
            TGraph visitedGraph2 = VisitedGraph;
            foreach(TEdge e in visitedGraph2.Edges) {
                EdgeGeometry eg = VisitedLayout.Geometry(e);
                for(int i=0; i<eg.ControlPointCount; i++) {
                    eg.SetControlPoint(i, NgPoint.Multiply(eg.GetControlPoint(i), m));
                }
            }
        }
    }
}
