/*
 * Lets a layout algorithm tell registered observers when each iteration ends. Add and remove
 * combine actions into one multicast delegate that starts empty. A subclass calls OnIterationEnded
 * with the current layout, and can check HandlesIterationEnded first to skip notifying work when
 * no observer is registered.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms {
    public abstract class AnimatedLayoutAlgorithmBase<TGraph, TVertex, TEdge> : LayoutAlgorithmBase<TGraph, TVertex, TEdge>, IAnimatedLayoutAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>
        where TEdge : Graphs.Concepts.IEdge<TVertex>
    {
        protected AnimatedLayoutAlgorithmBase(TGraph visitedGraph, Layout<TVertex, TEdge> layout, Computations.NgCancellationToken cancelToken)
            : base(visitedGraph, layout, cancelToken)
        {
            mIterationEndedObservers = null;
        }

        #region IAnimatedLayoutAlgorithm Members
        public void AddIterationEndedObserver(LayoutAction<TVertex, TEdge> action)
        {
            mIterationEndedObservers += action;
        }

        public void RemoveIterationEndedObserver(LayoutAction<TVertex, TEdge> action)
        {
            // Removing an action that was never added changes nothing; removing the last one sets
            // the field back to null.
            mIterationEndedObservers -= action;
        }

        protected bool HandlesIterationEnded
        {
            get { return mIterationEndedObservers != null; }
        }

        protected virtual void OnIterationEnded(Layout<TVertex, TEdge> layout)
        {
            if (mIterationEndedObservers != null)
            {
                // Actions run in the order they were added, and an exception from one stops the
                // later ones.
                mIterationEndedObservers(layout);
            }
        }
        #endregion

        private LayoutAction<TVertex, TEdge> mIterationEndedObservers;
    }
}
