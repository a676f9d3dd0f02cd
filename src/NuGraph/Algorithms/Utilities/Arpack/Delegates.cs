namespace i2.Notebook.NuGraph.Algorithms.Utilities.Arpack
{
  /// <summary>
  /// A ARPACK operator routine.
  /// </summary>
  /// <param name="n"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  public delegate void OperatorA(int n, double[] x, double[] y);
}
