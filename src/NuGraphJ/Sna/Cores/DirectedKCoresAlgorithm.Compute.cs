/*
 * Fills the out-coreness table of a directed graph through the shared unweighted or weighted
 * k-cores helper, whose progress goes straight to this algorithm's OnProgressChanged.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class DirectedKCoresAlgorithm<TGraph, TVertex, TEdge>
    {
        /// <summary>
        /// Peels by out-degree, following in-edges to the vertices that lose an out-edge.
        /// </summary>
        private void DoUnweightedCompute()
        {
            var helper = new UnweightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.OutEdges, VisitedGraph.InEdges, mVertexOutCoreness, GetCancellationToken());
            helper.ProgressChanged += OnProgressChanged;
            helper.Compute();
        }

        private void DoWeightedCompute()
        {
            // Adds mEdgeWeight for a weighted peel; the edge roles stay as in the unweighted pass.
            var helper = new WeightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.OutEdges, VisitedGraph.InEdges, mEdgeWeight, mVertexOutCoreness, GetCancellationToken());
            helper.ProgressChanged += OnProgressChanged;
            helper.Compute();
        }
    }
}
