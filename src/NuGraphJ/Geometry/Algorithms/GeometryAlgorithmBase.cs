namespace i2.Notebook.NuGraphJ.Geometry.Algorithms {
	using Computations;

	/// <summary>
	/// Base class for algorithms that deal with geometry
	/// </summary>
	public abstract class GeometryAlgorithmBase : NgComputationBase, IGeometryAlgorithm {
		/// <summary>
		/// Constructor
		/// </summary>
		protected GeometryAlgorithmBase(NgCancellationToken cancelToken) : base(cancelToken) {
		}
	}
}
