/*
 * Array keyed by edges; the short constructor passes EdgeIndex + 2 to the base, for example 11
 * when EdgeIndex is 9.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public sealed class GmpEdgeArray<TValue> : GmpArrayBase<GmpEdge,TValue>
  {
    public GmpEdgeArray(GmpGraph g, TValue initialValue)
      :
      this(g,initialValue, g.EdgeIndex + 1)
    {

    }

    public GmpEdgeArray(GmpGraph g, TValue initialValue, int maxIndex)
      :
      base(g.Edges,initialValue,maxIndex+1)
    {

    }
  }
}
