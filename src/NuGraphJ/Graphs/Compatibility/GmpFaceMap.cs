/*
 * Property map from faces to values. The graph constructors key it on all of g.AllFaces with one
 * initial value, or default(TValue), and a capacity of FaceIndex + 1 unless one is given.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpFaceMap<TValue> : NgPropertyMap<GmpFace,TValue>
  {
    public GmpFaceMap()
      :
      base()
    {

    }

    public GmpFaceMap(int capacity)
      :
      base(capacity)
    {

    }

    public GmpFaceMap(IEnumerable<GmpFace> keys, TValue defaultValue)
      :
      base(keys,defaultValue)
    {

    }

    public GmpFaceMap(IEnumerable<GmpFace> keys, TValue defaultValue, int capacity)
      :
      base(keys,defaultValue,capacity)
    {

    }

    public GmpFaceMap(GmpGraph g)
      :
      this(g,default(TValue))
    {

    }

    public GmpFaceMap(GmpGraph g, TValue initialValue)
      :
      this(g,initialValue,g.FaceIndex+1)
    {

    }

    public GmpFaceMap(GmpGraph g, TValue initialValue, int capacity)
      :
      base(g.AllFaces,initialValue,capacity)
    {

    }

  }
}
