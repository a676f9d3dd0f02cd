#region Using Directives

using System;

#endregion

namespace i2.Notebook.NuGraph.Algorithms.Services
{
  /// <summary>
  /// A service that a computation host offers to the algorithms it runs.
  /// </summary>
  public interface IComputationService
  {
  }
}
