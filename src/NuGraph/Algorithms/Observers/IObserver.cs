namespace i2.Notebook.NuGraph.Algorithms.Observers
{
  /// <summary>
  /// Observers can be connected to a resource that they
  /// will be observing.
  /// </summary>
  /// <typeparam name="TAlgorithm">The type of the observer resource.</typeparam>
  public interface IObserver<TAlgorithm>
  {
    /// <summary>
    /// Attaches a resource to the observer.
    /// </summary>
    /// <param name="algorithm">The algorithm to attach.</param>
    /// <returns>Disposing this object will detach the resource.</returns>
    System.IDisposable Attach(TAlgorithm algorithm);
  }
}
