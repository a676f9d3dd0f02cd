/*
 * Reports the layout it was given as one finished iteration without moving anything, so it can
 * stand in wherever an animated layout algorithm is expected.
 */
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous
{
    //===========================================================================
    public class DummyLayoutAlgorithm<TGraph, TVertex, TEdge> : 
                       AnimatedLayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex> 
    //===========================================================================
    {
        //-----------------------------------------------------------------------
        public DummyLayoutAlgorithm(TGraph g, Layout<TVertex, TEdge> layout) :
            base(g, layout, NgCancellationToken.None)
        //-----------------------------------------------------------------------
        {
        }

        //-----------------------------------------------------------------------
        protected override void InternalCompute()
        //-----------------------------------------------------------------------
        {
            // The only action: a single OnIterationEnded with the visited layout as it stands.
            OnIterationEnded(VisitedLayout);
        }
    }
}
