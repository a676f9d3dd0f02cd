/*
 * Array keyed by faces over AllFaces; the short constructor passes FaceIndex + 2 to the base.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public sealed class GmpFaceArray<TValue> : GmpArrayBase<GmpFace,TValue>
  {
    public GmpFaceArray(GmpGraph g, TValue initialValue)
      :
      this(g,initialValue, g.FaceIndex + 1)
    {

    }

    public GmpFaceArray(GmpGraph g, TValue initialValue, int maxIndex)
      :
      base(g.AllFaces, initialValue, maxIndex + 1)
    {

    }
  }
}
