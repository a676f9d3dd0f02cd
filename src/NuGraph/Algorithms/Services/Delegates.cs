using System;

namespace i2.Notebook.NuGraph.Algorithms.Services
{
  /// <summary>
  /// Manages abortion requests for an algorithm.
  /// </summary>
  public interface ICancelManager : IComputationService
  {
    /// <summary>
    /// Occurs when cancellation is requested.
    /// </summary>
    event EventHandler CancelRequested;

    /// <summary>
    /// Request cancel.
    /// </summary>
    void Cancel();

    /// <summary>
    /// Whether a cancel request has been made.
    /// </summary>
    bool IsCanceling { get; }

    /// <summary>
    /// Occurs when a cancel request has been reseted.
    /// </summary>
    event EventHandler CancelReset;

    /// <summary>
    /// Reset the cancel manager.
    /// </summary>
    void ResetCancel();
  }

  /// <summary>
  /// Provides an interface for querying the services provided by an algorithm.
  /// </summary>
  public interface IComputationComponent
  {
    /// <summary>
    /// Returns a provider used to obtain service objects associated with this algorithm.
    /// </summary>
    IComputationServices Services { get; }

    /// <summary>
    /// Result the service type of type T.
    /// </summary>
    /// <typeparam name="T">The service type.</typeparam>
    /// <returns>The object implementing the services.</returns>
    T GetService<T>() where T : IComputationService;

    /// <summary>
    /// Try the service type of type T.
    /// </summary>
    /// <typeparam name="T">The service type.</typeparam>
    /// <returns>The object implementing the services if type was supported, null otherwise.</returns>
    Boolean TryGetService<T>(out T service) where T : IComputationService;
  }

  /// <summary>
  /// Service bundle exposed by a computation. The cancel manager is the only service it currently
  /// provides.
  /// </summary>
  public interface IComputationServices
  {
    /// <summary>
    /// Gets the cancel manager service.
    /// </summary>
    ICancelManager CancelManager { get; }
  }
}
