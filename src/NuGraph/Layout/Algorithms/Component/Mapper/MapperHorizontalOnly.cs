/*
 * Places components side by side in input order along y 0, each starting where the previous one's
 * width ends, so the first is at x 0 and no width limit applies.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  public class MapperHorizontalOnly<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    public MapperHorizontalOnly()
    {
    }

    public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
    {
      TMapping mapping = new TMapping();
      double x = 0;
      foreach (IComponentInfo compInfo in compInfos)
      {
        MappedComponentInfo mci = new MappedComponentInfo(x, 0, compInfo);
        mapping.AddMappedComponent(mci);
        x += compInfo.Width;
      }

      return mapping;
    }
  }
}
