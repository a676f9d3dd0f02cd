#region Using Directives

using System;

#endregion

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component
{
  /// <summary>
  /// Defines the geometry to draw isolated singletons.
  /// </summary>
  public enum SingletonFormat
  {
    /// <summary>
    /// Standard geometry.
    /// </summary>
    Standard = 0,

    /// <summary>
    /// Single split box.
    /// </summary>
    Border = 1,

    /// <summary>
    /// Baseline.
    /// </summary>
    Baseline = 2
  }
}
