namespace i2.Notebook.NuGraphJ.Geometry.Algorithms {
	using Computations;

	/// <summary>
	/// A computation on geometry.
	/// </summary>
	public interface IGeometryAlgorithm : INgComputation {
	}
}
