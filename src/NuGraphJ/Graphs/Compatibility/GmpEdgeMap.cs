/*
 * Property map from edges to values. The graph constructors key it on all of g.Edges with one
 * initial value, or default(TValue), and a capacity of EdgeIndex + 1 unless one is given.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpEdgeMap<TValue> : NgPropertyMap<GmpEdge,TValue>
  {
    public GmpEdgeMap()
      :
      base()
    {

    }

    public GmpEdgeMap(int capacity)
      :
      base(capacity)
    {

    }

    public GmpEdgeMap(IEnumerable<GmpEdge> keys, TValue defaultValue)
      :
      base(keys,defaultValue)
    {

    }

    public GmpEdgeMap(IEnumerable<GmpEdge> keys, TValue defaultValue, int capacity)
      :
      base(keys,defaultValue,capacity)
    {

    }

    public GmpEdgeMap(GmpGraph g)
      :
      this(g,default(TValue))
    {

    }

    public GmpEdgeMap(GmpGraph g, TValue initialValue)
      :
      this(g,initialValue,g.EdgeIndex+1)
    {

    }

    public GmpEdgeMap(GmpGraph g, TValue initialValue, int capacity)
      :
      base(g.Edges,initialValue,capacity)
    {

    }


  }
}
