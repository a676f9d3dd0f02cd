using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Geometry;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Miscellaneous
{
	/// <summary>
	/// Exactly as the name suggests. It does nothing. I don't know if this
	/// algorithm will in fact be used, but it is here to satisfy a need that
	/// arose during the development of the NuGraph API. It verifies that an
	/// InternalCompute method is supplied for concrete classes derived from
	/// LayoutAlgorithmBase.
	/// </summary>
	public class DummyLayoutAlgorithm<TGraph, TVertex, TEdge>
		: LayoutAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		public DummyLayoutAlgorithm(TGraph g, Layout<TVertex, TEdge> layout)
			: base(g, layout)
		{
		}

		/// <summary>
		/// Empty in accordance with the nature of the algorithm.
		/// </summary>
		protected override void InternalCompute()
		{
		}
	}
}
