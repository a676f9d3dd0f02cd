using System;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Layout.Algorithms;

namespace i2.Notebook.NuGraphJ.Layout
{
  /// <summary>
  /// Redraws the whole graph at the end of every iteration of an animated layout algorithm.
  /// </summary>
  public abstract class RendererBase<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>,
        IEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
		private TGraph _visitedGraph;
    private IAnimatedLayoutAlgorithm<TGraph, TVertex, TEdge> _algorithm;
    private LayoutAction<TVertex, TEdge> _renderAction;

    public RendererBase(TGraph visitedGraph)
		{
      _visitedGraph = visitedGraph;
      _algorithm = null;
      // The delegate is created once and stored, so the same instance is used for both adding
      // and removing the observer.
      _renderAction = TheRenderAction;
    }
    
    public TGraph VisitedGraph
    {
      get { return _visitedGraph; }
    }

		/// <summary>
		/// Only one algorithm is tracked in the field, but each returned handle removes the observer
		/// from the algorithm it was attached to.
		/// </summary>
		public IDisposable Attach(IAnimatedLayoutAlgorithm<TGraph, TVertex, TEdge> algorithm)
		{
      _algorithm = algorithm;
			_algorithm.AddIterationEndedObserver(_renderAction);
			return new NgDisposableAction(() => algorithm.RemoveIterationEndedObserver(_renderAction));
		}

		private void TheRenderAction(Layout<TVertex, TEdge> layout)
		{
			// All vertices are drawn before any edges, between PreRender and PostRender.
			PreRender(layout);
      foreach (TVertex v in _visitedGraph.Vertices)
      {
        DrawVertex(v, layout);
      }
			foreach (TEdge e in _visitedGraph.Edges)
			{
        DrawEdge(e, layout);
			}
			PostRender(layout);
		}
    
    protected abstract void PreRender(Layout<TVertex, TEdge> layout);
    protected abstract void PostRender(Layout<TVertex, TEdge> layout);
    protected abstract void DrawVertex(TVertex v, Layout<TVertex, TEdge> layout);
    protected abstract void DrawEdge(TEdge e, Layout<TVertex, TEdge> layout);
  }
}
