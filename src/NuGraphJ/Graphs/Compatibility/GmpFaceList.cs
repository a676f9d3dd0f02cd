/*
 * Keyed list of faces, built empty or from a sequence of faces.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpFaceList : NgKeyedList<GmpFace>
  {

    public GmpFaceList()
      :
      base()
    {

    }

    public GmpFaceList(IEnumerable<GmpFace> faces)
      :
      base(faces)
    {

    }

  }
}
