/*
 * Picks a row width for the fixed-width row mapper so the result suits the desired aspect ratio.
 * The search is handed to BisectionWidthAdjuster, with GetFixedWidthMapping as the callback that
 * builds the rows for a candidate width, and sub row packing is optional.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  public class MapperOptimalTileToRows<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    private double mDesiredAspectRatio;
    private bool mSubRowPacking;
    /// <summary>
    /// Holds the input of the current Mapping call for the callback, which enumerates it again for
    /// each candidate width, so the sequence must yield the same items each time.
    /// </summary>
    private IEnumerable<IComponentInfo> mSortedCompInfos;

    public double DesiredAspectRatio => mDesiredAspectRatio;
    public bool SubRowPacking => mSubRowPacking;

    public MapperOptimalTileToRows(double desiredAspectRatio)
      : this(desiredAspectRatio, false)
    {
    }

    public MapperOptimalTileToRows(double desiredAspectRatio, bool subRowPacking)
    {
      mDesiredAspectRatio = desiredAspectRatio;
      mSubRowPacking = subRowPacking;
      mSortedCompInfos = null;
    }

    public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
    {
      mSortedCompInfos = compInfos;

      double minWidth = double.MaxValue;
      double maxWidth = 0;
      double sumWidth = 0;
      foreach (IComponentInfo compInfo in mSortedCompInfos)
      {
        sumWidth += compInfo.Width;
        maxWidth = Math.Max(maxWidth, compInfo.Width);
        minWidth = Math.Min(minWidth, compInfo.Width);
      }

      // The widest component and the total width bound the useful widths: below the widest, the
      // row mapper widens rows anyway, and at the total width all components fit in one main row.
      BisectionWidthAdjuster<TMapping> adjuster = new BisectionWidthAdjuster<TMapping>(GetFixedWidthMapping, DesiredAspectRatio, maxWidth, sumWidth, 0.5 * minWidth, 0.01, 22);
      TMapping optimalMapping = adjuster.Compute();
      TMapping bestMapping = SnapToCumulativeWidthGrid(optimalMapping, minWidth, maxWidth);
      return bestMapping;
    }

    private TMapping GetFixedWidthMapping(double width)
    {
      MapperFixedWidthTileToSubRows<TMapping> pieceMapper = new MapperFixedWidthTileToSubRows<TMapping>(width, SubRowPacking);
      TMapping mapping = pieceMapper.Mapping(mSortedCompInfos);
      return mapping;
    }

    private TMapping SnapToCumulativeWidthGrid(TMapping bestMapping, double minWidth, double maxWidth)
    {
      double w = minWidth;
      double sum = 0;
      foreach (IComponentInfo compInfo in mSortedCompInfos)
      {
        sum += compInfo.Width;
        if (sum <= bestMapping.Width)
        {
          w = sum;
        }

        if (sum >= bestMapping.Width)
        {
          break;
        }
      }

      TMapping snappedMapping = bestMapping;
      return snappedMapping;
    }
  }
}
