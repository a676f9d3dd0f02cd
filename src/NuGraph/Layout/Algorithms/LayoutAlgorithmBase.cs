using System;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.Services;

namespace i2.Notebook.NuGraph.Layout.Algorithms
{
    /// <summary>
    /// The base class for a layout algorithm, provides main structures and helper methods
    /// </summary>
    /// <typeparam name="TGraph"></typeparam>
    /// <typeparam name="TVertex"></typeparam>
    /// <typeparam name="TEdge"></typeparam>
    public abstract class LayoutAlgorithmBase<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>, ILayoutAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Layout used by the algorithm.
        /// </summary>
        private readonly Layout<TVertex, TEdge> mLayout;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="visitedGraph">The visited graph</param>
        /// <param name="layout">The layout</param>
        protected LayoutAlgorithmBase(TGraph visitedGraph, Layout<TVertex, TEdge> layout) : this(null, visitedGraph, layout) { }

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="host">The algorithm's host.</param>
        /// <param name="visitedGraph">The visited graph</param>
        /// <param name="layout">The layout</param>
        protected LayoutAlgorithmBase(IComputationComponent host, TGraph visitedGraph, Layout<TVertex, TEdge> layout) : base(host, visitedGraph) {
            // The layout is held as given. Every accessor below dereferences it, so a null layout
            // fails on first use rather than here.
            mLayout = layout;
        }

        /// <summary>
        /// The layout.
        /// </summary>
        public Layout<TVertex, TEdge> Layout {
            get { 
                return mLayout;
            }
        }

        /// <summary>
        /// Occurs when an iteration of the algorithm is complete.
        /// </summary>
        public event EventHandler IterationEnded;

        /// <summary>
        /// Gets a value indicating whether a listener has registered an event handler for IterationEnded.
        /// </summary>
        protected bool HandlesIterationEnded {
            get {
                // Subclasses can check this to skip building per-iteration data when nobody is
                // listening.
                return IterationEnded != null;
            }
        }

        /// <summary>
        /// This method is invoked once per algorithm step/refresh.  It should be overwritten
        /// if there is any algorithm specific type activity.
        /// </summary>
        protected virtual void OnIterationEnded(EventArgs args)
        {
            // The event is invoked directly, and handlers run on the thread that calls this
            // method.
            if (IterationEnded != null)
                IterationEnded(this, args);
        }

        /// <summary>
        /// Gets the width of a vertex.
        /// </summary>
        protected double GetWidth(TVertex v) {
            return mLayout.Geometry(v).Width;
        }

        /// <summary>
        /// Gets the height of a vertex
        /// </summary>
        protected double GetHeight(TVertex v) {
            return mLayout.Geometry(v).Height;
        }

        /// <summary>
        /// Gets the x-coordinate of a vertex.
        /// </summary>
        protected double GetX(TVertex v) {
            // CenterX is the vertex centre, while PositionX, read by GetPosX, is a separate stored
            // value. The two pairs of accessors are not interchangeable.
            return mLayout.Geometry(v).CenterX;
        }

        /// <summary>
        /// Sets the x-coordinate of a vertex.
        /// </summary>
        protected void SetX(TVertex v, double x) {
            // The geometry stores floats, so the double is narrowed, and a value read back with
            // GetX may differ slightly from the one set here.
            mLayout.Geometry(v).CenterX = (float)x;
        }

        /// <summary>
        /// Gets the y-coordinate of a vertex.
        /// </summary>
        protected double GetY(TVertex v) {
            return mLayout.Geometry(v).CenterY;
        }

        /// <summary>
        /// Sets the y-coordinate of a vertex.
        /// </summary>
        protected void SetY(TVertex v, double y) {
            mLayout.Geometry(v).CenterY = (float)y;
        }

        /// <summary>
        /// Gets the x-coordinate of a vertex.
        /// </summary>
        protected double GetPosX(TVertex v) {
            return mLayout.Geometry(v).PositionX;
        }


        /// <summary>
        /// Sets the x-coordinate of a vertex.
        /// </summary>
        protected void SetPosX(TVertex v, double x) {
            // This is narrowed to float like SetX, so precision beyond float is lost.
            mLayout.Geometry(v).PositionX = (float)x;
        }

        /// <summary>
        /// Gets the y-coordinate of a vertex.
        /// </summary>
        protected double GetPosY(TVertex v) {
            return mLayout.Geometry(v).PositionY;
        }

        /// <summary>
        /// Sets the y-coordinate of a vertex.
        /// </summary>
        protected void SetPosY(TVertex v, double y) {
            // This is narrowed to float like SetX, so precision beyond float is lost.
            mLayout.Geometry(v).PositionY = (float)y;
        }
    }
}
