/*
 * Keyed list of blocks, built empty or from a sequence of blocks.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpBlockList : NgKeyedList<GmpBlock>
  {

    public GmpBlockList()
      :
      base()
    {

    }

    public GmpBlockList(IEnumerable<GmpBlock> blocks)
      :
      base(blocks)
    {

    }

  }
}
