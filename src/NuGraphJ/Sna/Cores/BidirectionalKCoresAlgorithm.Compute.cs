/*
 * Computes out- and in-coreness of a directed graph by running a shared k-cores helper once per
 * direction, unweighted or weighted with mEdgeWeight. Each helper receives the edges it peels by,
 * then the opposite edges used to reach the vertices a removal affects, plus the table to fill and
 * the cancellation token.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class BidirectionalKCoresAlgorithm<TGraph, TVertex, TEdge>
    {
        /// <summary>
        /// Out-coreness peels by out-degree and in-coreness by in-degree; a null table skips its
        /// pass.
        /// </summary>
        private void DoUnweightedCompute()
        {
            if (mVertexOutCoreness != null)
            {
                var helper = new UnweightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.OutEdges, VisitedGraph.InEdges, mVertexOutCoreness, GetCancellationToken());
                helper.ProgressChanged += OutSubProgressChangedHandler;
                helper.Compute();
            }
            // Swapping the two edge lists turns the same helper into the in-degree pass. It runs
            // after the out pass and reports through its own progress handler.
            if (mVertexInCoreness != null)
            {
                var helper = new UnweightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.InEdges, VisitedGraph.OutEdges, mVertexInCoreness, GetCancellationToken());
                helper.ProgressChanged += InSubProgressChangedHandler;
                helper.Compute();
            }
        }

        private void DoWeightedCompute()
        {
            // Same order and edge roles as the unweighted passes.
            if (mVertexOutCoreness != null)
            {
                var helper = new WeightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.OutEdges, VisitedGraph.InEdges, mEdgeWeight, mVertexOutCoreness, GetCancellationToken());
                helper.ProgressChanged += OutSubProgressChangedHandler;
                helper.Compute();
            }
            if (mVertexInCoreness != null)
            {
                var helper = new WeightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.InEdges, VisitedGraph.OutEdges, mEdgeWeight, mVertexInCoreness, GetCancellationToken());
                helper.ProgressChanged += InSubProgressChangedHandler;
                helper.Compute();
            }
        }
    }
}
