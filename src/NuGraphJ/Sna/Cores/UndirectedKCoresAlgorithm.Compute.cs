/*
 * Fills the coreness table of an undirected graph by giving UEdges to the shared unweighted or
 * weighted k-cores helper in both edge roles, with progress forwarded to OnProgressChanged.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    public sealed partial class UndirectedKCoresAlgorithm<TGraph, TVertex, TEdge>
    {
        /// <summary>
        /// Peels by degree; every edge of a vertex serves as both its out- and in-edges.
        /// </summary>
        private void DoUnweightedCompute()
        {
            var helper = new UnweightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.UEdges, VisitedGraph.UEdges, mVertexCoreness, GetCancellationToken());
            helper.ProgressChanged += OnProgressChanged;
            helper.Compute();
        }

        private void DoWeightedCompute()
        {
            // Identical to the unweighted pass apart from mEdgeWeight, which the weighted helper
            // takes for its peel.
            var helper = new WeightedKCoresHelper<TGraph, TVertex, TEdge>(VisitedGraph, VisitedGraph.UEdges, VisitedGraph.UEdges, mEdgeWeight, mVertexCoreness, GetCancellationToken());
            helper.ProgressChanged += OnProgressChanged;
            helper.Compute();
        }
    }
}
