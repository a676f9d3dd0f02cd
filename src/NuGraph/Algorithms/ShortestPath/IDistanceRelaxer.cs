namespace i2.Notebook.NuGraph.Algorithms.ShortestPath
{
  /// <summary>
  /// An edge relaxing algorithm.
  /// </summary>
  public interface IDistanceRelaxer : System.Collections.Generic.IComparer<double>
  {
    /// <summary>
    /// The initial distance set for a vertex.
    /// </summary>
    double InitialDistance { get; }

    /// <summary>
    /// Perform a distance relaxation.
    /// </summary>
    /// <param name="distance">The old distance measure.</param>
    /// <param name="weight">The weight.</param>
    /// <returns>New distance measure.</returns>
    double Combine(double distance, double weight);
  }
}
