/*
 * Assigns components one at a time, in input order, to an existing row or a new one, whichever
 * gives the bounding box that MapperUtilities.AdjustedEfficiency scores highest for the desired
 * aspect ratio. Rows are then laid out top to bottom, each as tall as its tallest component, with
 * components left to right from x 0.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  public class MapperTileToRows<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    private double mDesiredAspectRatio;

    public double DesiredAspectRatio => mDesiredAspectRatio;

    public MapperTileToRows(double desiredAspectRatio)
    {
      mDesiredAspectRatio = desiredAspectRatio;
    }

    public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
    {
      // rows trailing up
      List<RowStruct> rows = new List<RowStruct>();

      // incremental packing
      RowStruct row;
      foreach (IComponentInfo compInfo in compInfos)
      {
        // FindBestRow() is the opportunity for arbitrary complex stuff
        row = FindBestRow(compInfo, rows);
        if (row == null)
        {
          row = new RowStruct();
          rows.Add(row);
        }

        // the rows could be assigned to minimize the enclosed area, this is the
        // opportunity to make an optimum-control (these algorithms are simple)
        row.AddComponent(compInfo);
      }

      // build the result
      TMapping mapping = new TMapping();
      double y = 0;
      foreach (RowStruct rr in rows)
      {
        double x = 0;
        foreach (IComponentInfo compInfo in rr.Components)
        {
          MappedComponentInfo mappedCompInfo = new MappedComponentInfo(x, y, compInfo);
          mapping.AddMappedComponent(mappedCompInfo);
          x += compInfo.Width;
        }

        y += rr.MaxHeight;
      }

      return mapping;
    }

    /// <summary>
    /// Returns null to mean a new row, which is also the result when there are no rows yet. The
    /// bounding box is the widest row by the sum of row heights. A row wins only with a strictly
    /// higher score, so ties keep the new row or the earlier row. Example: rows 50 wide and 10
    /// tall, and 30 wide and 20 tall, with a component 20 by 15: a new row gives 50 by 45, the
    /// first row 70 by 35, the second 50 by 30.
    /// </summary>
    private RowStruct FindBestRow(IComponentInfo compInfo, List<RowStruct> rows)
    {
      // find base level
      double maxWidth = 0;
      double height = 0;
      double tileArea = 0;
      foreach (RowStruct rr in rows)
      {
        maxWidth = Math.Max(maxWidth, rr.Width);
        height += rr.MaxHeight;
        tileArea += rr.ComponentArea;
      }

      // find the best row location, default to adding a new row
      double w = compInfo.Width;
      double h = compInfo.Height;
      RowStruct bestRow = null;

      // (1)
      double bestEff = MapperUtilities.AdjustedEfficiency(Math.Max(maxWidth, w), height + h, DesiredAspectRatio);

      // (2)
      foreach (RowStruct rr in rows)
      {
        // these terms are sometimes seem incorrect, but aren't
        double tryWidth = Math.Max(maxWidth, rr.Width + w);
        double tryHeight = height;
        // Adding to a row raises the total height only by how much the component is taller than
        // that row.
        if (h > rr.MaxHeight)
        {
          tryHeight += h - rr.MaxHeight;
        }

        double tryEff = MapperUtilities.AdjustedEfficiency(tryWidth, tryHeight, DesiredAspectRatio);
        if (tryEff > bestEff)
        {
          bestEff = tryEff;
          bestRow = rr;
        }
      }

      return bestRow;
    }

    /// <summary>
    /// Running totals of one row; a row only grows, so width and area are sums and height is the
    /// maximum.
    /// </summary>
    private class RowStruct
    {
      private double mWidth;
      private double mMaxHeight;
      private double mComponentArea;
      private List<IComponentInfo> mComponents;

      public double Width => mWidth;
      public double MaxHeight => mMaxHeight;
      public double ComponentArea => mComponentArea;

      public RowStruct()
      {
        mMaxHeight = 0;
        mWidth = 0;
        mComponentArea = 0;
        mComponents = new List<IComponentInfo>();
      }

      public void AddComponent(IComponentInfo compInfo)
      {
        mComponents.Add(compInfo);
        mMaxHeight = Math.Max(mMaxHeight, compInfo.Height);
        mWidth += compInfo.Width;
        mComponentArea += compInfo.Width * compInfo.Height;
      }

      public int ComponentCount => mComponents.Count;
      public IEnumerable<IComponentInfo> Components => mComponents;
    }
  }
}
