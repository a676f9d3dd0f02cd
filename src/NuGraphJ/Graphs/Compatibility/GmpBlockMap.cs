/*
 * Property map from blocks to values of any type, built empty or filled with one default value for
 * the given keys, optionally with a capacity.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpBlockMap<TValue> : NgPropertyMap<GmpBlock,TValue>
  {

    public GmpBlockMap()
      :
      base()
    {
    }

    public GmpBlockMap(IEnumerable<GmpBlock> keys, TValue defaultValue)
      :
      base(keys,defaultValue)
    {
    }

    public GmpBlockMap(IEnumerable<GmpBlock> keys, TValue defaultValue, int capacity)
      :
      base(keys,defaultValue,capacity)
    {
    }

  }
}
