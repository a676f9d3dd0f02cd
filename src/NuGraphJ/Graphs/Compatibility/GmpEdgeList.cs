/*
 * Keyed list of edges, built empty or from a sequence of edges.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpEdgeList : NgKeyedList<GmpEdge>
  {
    public GmpEdgeList()
      :
      base()
    {

    }

    public GmpEdgeList(IEnumerable<GmpEdge> edges)
      :
      base(edges)
    {

    }

  }
}
