/*
 * Two-value enum naming a heap's ordering direction, increasing or decreasing.
 */
namespace i2.Notebook.NuGraph.Collections
{
  public enum HeapDirection
  {
    Increasing,
    Decreasing
  }
}
