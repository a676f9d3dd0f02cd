/*
 * Gives layout algorithms over a graph access to per-vertex geometry held in a Layout. Each
 * accessor asks mLayout.Geometry for the vertex on every call and reads or writes one property, so
 * subclasses never keep geometry objects themselves. Center and position coordinates are separate
 * properties of that geometry, and each is read and set on its own here.
 */
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms
{
    public abstract class LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        : GraphAlgorithmBase<TGraph, TVertex, TEdge>, ILayoutAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region General Data Members

        private readonly Layout<TVertex, TEdge> mLayout;

        #endregion General Data Members

        #region Construction

        /// <summary>
        /// The graph and the cancellation token go to the base algorithm; the layout is kept as
        /// given, so the caller shares it.
        /// </summary>
        protected LayoutAlgorithmBase(TGraph visitedGraph, Layout<TVertex, TEdge> layout,
                                      NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mLayout = layout;
        }

        #endregion Construction

        public Layout<TVertex, TEdge> VisitedLayout
        {
            get { return mLayout; }
        }

        protected double GetWidth(TVertex v)
        {
            return mLayout.Geometry(v).Width;
        }

        protected double GetHeight(TVertex v)
        {
            return mLayout.Geometry(v).Height;
        }

        protected double GetX(TVertex v)
        {
            return mLayout.Geometry(v).CenterX;
        }

        /// <summary>
        /// Setting a property on the returned geometry compiles only for a reference type, so the
        /// change lands in the layout object that VisitedLayout exposes.
        /// </summary>
        protected void SetX(TVertex v, double x)
        {
            mLayout.Geometry(v).CenterX = x;
        }

        protected double GetY(TVertex v)
        {
            return mLayout.Geometry(v).CenterY;
        }

        protected void SetY(TVertex v, double y)
        {
            mLayout.Geometry(v).CenterY = y;
        }

        protected double GetPosX(TVertex v)
        {
            return mLayout.Geometry(v).PositionX;
        }

        protected void SetPosX(TVertex v, double x)
        {
            mLayout.Geometry(v).PositionX = x;
        }

        protected double GetPosY(TVertex v)
        {
            return mLayout.Geometry(v).PositionY;
        }

        protected void SetPosY(TVertex v, double y)
        {
            mLayout.Geometry(v).PositionY = y;
        }
    }
}
