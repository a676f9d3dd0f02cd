/*
 * Packs components, in input order, into rows of one fixed width, optionally tucking sub rows into
 * the space under the shorter components of each row. Mapping widens the width to the widest
 * component and calls DoPackMainRow until all components are placed. Each call fills one main row
 * and spreads it across the width. When sub rows are on, it also tries packings from several steps
 * of an InsertionList staircase built under that row and keeps the one that places the most
 * components. Sub rows take the components right after the main row, so the returned count
 * advances the shared index past one contiguous run.
 */
#region Using Statements

using System;
using System.Collections.Generic;

#endregion

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  public class MapperFixedWidthTileToSubRows<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    private bool mPackSubRows;
    /// <summary>
    /// Requested row width; Mapping widens a local copy to the widest component and leaves this
    /// field as set.
    /// </summary>
    private double mMaximumWidth;

    public bool PackSubRows => mPackSubRows;
    public double MaximumWidth => mMaximumWidth;

    public MapperFixedWidthTileToSubRows(double maximumWidth)
      : this(maximumWidth, true)
    {
    }

    public MapperFixedWidthTileToSubRows(double maximumWidth, bool packSubRows)
    {
      mMaximumWidth = maximumWidth;
      mPackSubRows = packSubRows;
    }

    /// <summary>
    /// Example: MaximumWidth 100 with widths 40 and 120 gives rows 120 wide.
    /// </summary>
    public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
    {
      // find the maximum component width
      double maximumWidth = MaximumWidth;
      var allCompInfos = new List<IComponentInfo>();
      foreach (IComponentInfo compInfo in compInfos)
      {
        // A component wider than the limit widens the rows to its own width, so it still fits a
        // main row.
        maximumWidth = Math.Max(maximumWidth, compInfo.Width);
        allCompInfos.Add(compInfo);
      }

      TMapping mapping = new TMapping();
      int i0 = 0;
      while (i0 < allCompInfos.Count)
      {
        // DoPackMainRow always places at least one component because a main row has no height
        // limit and is as wide as the widest component.
        i0 += DoPackMainRow(i0, allCompInfos, mapping, maximumWidth);
      }

      return mapping;
    }

    private int DoPackMainRow(int startIndex, List<IComponentInfo> allCompInfos, TMapping mapping, double maximumWidth)
    {
      // Starts at x 0 at the mapping's current Height, may use the full width and has no height
      // limit.
      RowStruct mainRow = new RowStruct(startIndex, allCompInfos, 0, mapping.Height, maximumWidth);
      // Justified before InsertionList reads component positions, so the staircase follows the
      // final x values.
      mainRow.JustifyHorizontal();
      mainRow.AddToMapping(mapping);
      int n1 = mainRow.CompInfoCount;
      int i1 = startIndex + n1;

      // all done?
      if (i1 == allCompInfos.Count || !mPackSubRows)
      {
        return n1;
      }

      // do subrow packing
      SubRowPacking bestSubRowPacking = new SubRowPacking(mainRow);
      InsertionList allInsertionPoints = new InsertionList(mainRow);
      // Each pass drops the head, the rightmost and highest step, then tries from the remaining
      // steps on a copy, so the trial's pops and prunes leave this list intact; the tail is never
      // the starting step.
      while (allInsertionPoints.Count > 2)
      {
        allInsertionPoints.PopHead();
        SubRowPacking subRowPacking = DoPackSubRows(i1, allCompInfos, allInsertionPoints.Copy(), mainRow);
        // Strictly greater, so a tie keeps the earlier trial, which started further right and
        // higher.
        if (subRowPacking.CompCount > bestSubRowPacking.CompCount)
        {
          bestSubRowPacking = subRowPacking;
        }
      }

      // The winning packing's components directly follow the main row, so adding its count keeps
      // the caller's index in step.
      if (bestSubRowPacking.CompCount > 0)
      {
        bestSubRowPacking.Justify();
        bestSubRowPacking.AddToMapping(mapping);
        n1 += bestSubRowPacking.CompCount;
      }

      return n1;
    }

    /// <summary>
    /// Fills the space below the chosen step, down to the main row's bottom and right to its right
    /// edge, with consecutive components, one sub row at a time. It stops when components run out,
    /// when a sub row takes none, or when one point is left. The list passed in is consumed.
    /// </summary>
    private SubRowPacking DoPackSubRows(int startIndex, List<IComponentInfo> allCompInfos, InsertionList insertionList, RowStruct mainRow)
    {
      double rightLimit = mainRow.MaxWidth;
      double bottomLimit = mainRow.Bottom;
      int i1 = startIndex;
      SubRowPacking subRowPacking = new SubRowPacking(mainRow);
      while (i1 < allCompInfos.Count && insertionList.Count > 1)
      {
        InsertionPoint ip = SelectInsertionPoint(insertionList, i1, allCompInfos, rightLimit, bottomLimit);
        RowStruct subRow = new RowStruct(i1, allCompInfos, ip.X, ip.Y, rightLimit, bottomLimit);
        i1 += subRow.CompInfoCount;
        if (subRow.CompInfoCount == 0)
        {
          // stop packing when the next component does not fit
          break;
        }

        if (subRow.FilledWidthFraction < 0 && i1 < allCompInfos.Count)
        {
          break;
        }

        subRowPacking.AddSubRow(subRow);
        // Removes the steps this sub row covers and leaves one at its bottom, with the x of the
        // leftmost removed step, so the next sub row goes below this one.
        insertionList.Prune(subRow.Bottom);
      }

      return subRowPacking;
    }

    /// <summary>
    /// Walks left from the head, popping each step it passes, while the next step still leaves room
    /// for the component above bottomLimit and lies at most 30 below the head; further left means a
    /// wider sub row. Two points always remain. Example: (0,100), (40,90), head (70,80),
    /// bottomLimit 100, height 8: (40,90) leaves 10 and is 10 lower, so it is returned.
    /// </summary>
    private InsertionPoint SelectInsertionPoint(InsertionList insertionList, int startIndex, List<IComponentInfo> allCompInfos, double rightLimit, double bottomLimit)
    {
      var baseIP = insertionList[0];
      var topY = baseIP.Y;
      // take the first ip that is large enough to hold the top comp
      double compHeight = allCompInfos[startIndex].Height;
      while (insertionList.Count > 2)
      {
        var candidateIP = insertionList[1];
        double insertHeight = bottomLimit - candidateIP.Y;
        if (compHeight > insertHeight)
        {
          break;
        }

        double heightDiff = candidateIP.Y - topY;
        if (heightDiff > 30)
        {
          break;
        }

        insertionList.PopHead();
        baseIP = insertionList[0];
      }

      // use a y start that will allow the component to fit vertically
      return baseIP;
    }


    /// <summary>
    /// One row of consecutive components, main or sub, with its origin, its limits and each
    /// component's left edge.
    /// </summary>
    private class RowStruct
    {
      private double mX;
      private double mY;
      private double mWidth;
      private double mHeight;
      private double mMaxWidth;
      private double mMaxHeight;
      private double mTotalCompWidth;
      private double mTotalCompArea;
      private bool mIsSubRow;
      private bool mIsLastRow;

      private double mShiftX;
      private double mDeltaX;

      private List<IComponentInfo> mCompInfos;
      private List<double> mCompInfoX;

      public double X => mX;
      public double Y => mY;
      public double Width => mWidth;
      public double Height => mHeight;
      public double Left => mX;
      public double Right => mX + mWidth;
      public double Top => mY;
      public double Bottom => mY + mHeight;

      public double MaxWidth => mMaxWidth;
      public double MaxHeight => mMaxHeight;
      public double TotalCompWidth => mTotalCompWidth;
      public double TotalCompArea => mTotalCompArea;
      public int CompInfoCount => mCompInfos.Count;
      public IComponentInfo CompInfo(int i)
      {
        return mCompInfos[i];
      }
      public double CompInfoX(int i)
      {
        return mCompInfoX[i];
      }
      public double CompInfoY(int i)
      {
        return mY;
      }
      public double FilledWidthFraction => mTotalCompWidth / mWidth;
      public double FilledAreaFraction => mTotalCompArea / (mWidth * mHeight);
      public bool IsSubRow => mIsSubRow;
      public bool IsLastRow => mIsLastRow;
      public double ShiftX => mShiftX;
      public double DeltaX => mDeltaX;

      // main row
      public RowStruct(int startIndex, List<IComponentInfo> allCompInfos, double x, double y, double rightLimit)
        : this(startIndex, allCompInfos, x, y, rightLimit, double.MaxValue, false)
      {
      }

      // sub row
      public RowStruct(int startIndex, List<IComponentInfo> allCompInfos, double x, double y, double rightLimit, double bottomLimit)
        : this(startIndex, allCompInfos, x, y, rightLimit, bottomLimit, true)
      {
      }

      /// <summary>
      /// MaxWidth is measured from x, so a sub row starting further right has less room; a main
      /// row's MaxHeight is double.MaxValue, so only width can stop it.
      /// </summary>
      private RowStruct(int startIndex, List<IComponentInfo> allCompInfos, double x, double y, double rightLimit, double bottomLimit, bool isSubRow)
      {
        mX = x;
        mY = y;
        mWidth = 0;
        mHeight = 0;
        mMaxWidth = rightLimit - x;
        mMaxHeight = isSubRow ? bottomLimit - y : double.MaxValue;
        mDeltaX = 0;
        mShiftX = 0;
        mIsSubRow = isSubRow;
        mIsLastRow = false;

        mCompInfos = new List<IComponentInfo>();
        mCompInfoX = new List<double>();

        mTotalCompWidth = 0;

        PopulateRow(allCompInfos, startIndex);

      }

      /// <summary>
      /// Sets the top outright, not by an offset; x positions are unchanged.
      /// </summary>
      public void ShiftY(double y)
      {
        mY = y;
      }

      /// <summary>
      /// Takes components while the running width stays within MaxWidth and each fits MaxHeight,
      /// stopping at the first that fails instead of skipping it. Example: MaxWidth 100, widths 40,
      /// 50, 30: the third makes 120, so two are taken, at X and X+40, and Width is 90.
      /// </summary>
      private void PopulateRow(List<IComponentInfo> allCompInfos, int startIndex)
      {
        mTotalCompArea = 0;
        mTotalCompWidth = 0;

        double tryWidth = 0;
        int i;
        IComponentInfo compInfo;

        for (i = startIndex; i < allCompInfos.Count; i++)
        {
          compInfo = allCompInfos[i];
          tryWidth += compInfo.Width;
          if (tryWidth > mMaxWidth || compInfo.Height > mMaxHeight)
          {
            break;
          }

          mCompInfos.Add(compInfo);
          mCompInfoX.Add(mX + mWidth);
          mWidth = tryWidth;
          mHeight = Math.Max(mHeight, compInfo.Height);

          mTotalCompWidth = mWidth;
          mTotalCompArea += compInfo.Width * compInfo.Height;
        }

        int j = startIndex + CompInfoCount;
        // A row is last when it took every remaining component; JustifyHorizontal then does not
        // spread it.
        mIsLastRow = j == allCompInfos.Count;
      }

      public void JustifyHorizontal()
      {
        JustifyHorizontal(0);
      }

      /// <summary>
      /// Clamps the requested shift to the free width and shares what is left evenly among the
      /// gaps. Example: MaxWidth 100, widths 20, 30, 10, shift 0: free 40, gap 20, left edges 0,
      /// 40, 90.
      /// </summary>
      public void JustifyHorizontal(double shiftX)
      {
        double horizontalFreeSpace = Math.Max(mMaxWidth - mWidth, 0);
        mShiftX = Math.Min(shiftX, horizontalFreeSpace);

        // A lone component in a sub row that is not last is pushed flush against the right limit.
        if (mIsSubRow && mCompInfos.Count == 1 && !mIsLastRow)
        {
          mShiftX = mMaxWidth - mTotalCompWidth;
        }

        if (mCompInfos.Count <= 1 || mIsLastRow)
        {
          mDeltaX = 0;
        }
        else
        {
          double availableSpace = horizontalFreeSpace - mShiftX;
          mDeltaX = availableSpace / (mCompInfos.Count - 1);
        }

        double x = mX + mShiftX;
        for (int i = 0; i < mCompInfos.Count; i++)
        {
          mCompInfoX[i] = x;

          IComponentInfo compInfo = mCompInfos[i];
          x += mDeltaX + compInfo.Width;
        }

        mWidth = mMaxWidth;
      }

      /// <summary>
      /// Uses the current x values and the row's top, so justifying and ShiftY must come first.
      /// </summary>
      public void AddToMapping(TMapping mapping)
      {
        for (int i = 0; i < mCompInfos.Count; i++)
        {
          IComponentInfo compInfo = mCompInfos[i];
          MappedComponentInfo mappedCompInfo = new MappedComponentInfo(mCompInfoX[i], mY, compInfo);
          mapping.AddMappedComponent(mappedCompInfo);
        }
      }
    }

    /// <summary>
    /// One trial's sub rows in placement order and their component count, which picks the winning
    /// trial.
    /// </summary>
    private class SubRowPacking
    {
      private RowStruct mMainRow;
      private List<RowStruct> mSubRows;
      private int mCompCount;

      public RowStruct MainRow => mMainRow;
      public int CompCount => mCompCount;
      public int RowCount => mSubRows.Count;
      public RowStruct SubRow(int i)
      {
        return mSubRows[i];
      }

      public double FilledWidthFraction
      {
        get
        {
          double totalWidth = 0;
          double totalArea = 0;
          foreach (RowStruct subRow in mSubRows)
          {
            totalWidth += subRow.TotalCompWidth;
            totalArea += subRow.Width;
          }

          return totalWidth / totalArea;
        }
      }

      public double FilledAreaFraction
      {
        get
        {
          double totalCompArea = 0;
          double totalArea = 0;
          foreach (RowStruct subRow in mSubRows)
          {
            totalCompArea += subRow.TotalCompArea;
            totalArea += subRow.Width * subRow.Height;
          }

          return totalCompArea / totalArea;
        }
      }

      public SubRowPacking(RowStruct mainRow)
      {
        mMainRow = mainRow;
        mCompCount = 0;
        mSubRows = new List<RowStruct>();
      }

      public void AddSubRow(RowStruct subRow)
      {
        mSubRows.Add(subRow);
        mCompCount += subRow.CompInfoCount;
      }

      /// <summary>
      /// Needs at least one sub row, since FindSubRowBlocks reads the first; a packing with a
      /// nonzero count has one.
      /// </summary>
      public void Justify()
      {
        // the rows came in by columns, so there will be blocks of columns with smaller
        // widths than the mainRow width
        List<int> subRowBlocks = FindSubRowBlocks();

        // go back and try to adjust the widths
        int k0 = 0;
        int i;
        for (i = 0; i < subRowBlocks.Count; i++)
        {
          int k1 = subRowBlocks[i];
          JustifySubRowBlockHorizontal(k0, k1, mMainRow.DeltaX);
          k0 = k1;
        }

        // use the remaining height to give vertical justification
        k0 = 0;
        // Stops one block short: the last block has no following row to spread towards.
        for (i = 0; i < subRowBlocks.Count - 1; i++)
        {
          int k1 = subRowBlocks[i];
          JustifySubRowBlockVertical(k0, k1);
          k0 = k1;
        }
      }

      /// <summary>
      /// A new block starts where a sub row's X is less than that of the current block's first row;
      /// returns exclusive block ends. Example: X values 40, 40, 10, 10, 0 give 2, 4, 5.
      /// </summary>
      private List<int> FindSubRowBlocks()
      {
        List<int> subRowBlocks = new List<int>();

        double subRowX = mSubRows[0].X;
        for (int i = 1; i < mSubRows.Count; i++)
        {
          if (mSubRows[i].X < subRowX)
          {
            subRowBlocks.Add(i);
            subRowX = mSubRows[i].X;
          }
        }
        subRowBlocks.Add(mSubRows.Count);
        return subRowBlocks;
      }

      /// <summary>
      /// Shifts the block right by the main row's gap, capped at the smallest free width among its
      /// rows so each row takes the same shift.
      /// </summary>
      private void JustifySubRowBlockHorizontal(int k0, int k1, double deltaX)
      {
        double minAvailWidth = double.MaxValue;
        for (int k = k0; k < k1; k++)
        {
          RowStruct subRow = mSubRows[k];
          minAvailWidth = Math.Min(minAvailWidth, subRow.MaxWidth - subRow.Width);
        }

        double shiftX = Math.Min(deltaX, minAvailWidth);

        for (int k = k0; k < k1; k++)
        {
          RowStruct subRow = mSubRows[k];
          subRow.JustifyHorizontal(shiftX);
        }
      }

      /// <summary>
      /// Shares the gap between the block's last bottom and the next row's top equally, one share
      /// above each row, starting from the block's first top. Example: rows 10 tall at 100 and 110,
      /// next top 130: share 5, new tops 105 and 120.
      /// </summary>
      private void JustifySubRowBlockVertical(int k0, int k1)
      {
        double y0 = mSubRows[k0].Top;
        double availableHeight = Math.Max(mSubRows[k1].Top - mSubRows[k1 - 1].Bottom, 0);
        double deltaY = availableHeight / (k1 - k0);
        double y = y0 + deltaY;
        for (int k = k0; k < k1; k++)
        {
          RowStruct subRow = mSubRows[k];
          subRow.ShiftY(y);
          y += deltaY + subRow.Height;
        }
      }

      private void JustifyVertical()
      {
        // nothing to do on one row
        if (mSubRows.Count <= 1)
        {
          return;
        }

        double bottom = mSubRows[mSubRows.Count - 1].Bottom;
        double availableHeight = Math.Max(mMainRow.Bottom - bottom, 0);
        double y0 = mSubRows[0].Top;
        double deltaY = Math.Min(availableHeight / mSubRows.Count, 20);
        double y = y0 + deltaY;
        for (int k = 0; k < mSubRows.Count; k++)
        {
          RowStruct subRow = mSubRows[k];
          subRow.ShiftY(y);
          y += deltaY + subRow.Height;
        }
      }

      public void AddToMapping(TMapping mapping)
      {
        foreach (RowStruct subRow in mSubRows)
        {
          subRow.AddToMapping(mapping);
        }
      }
    }

    /// <summary>
    /// A staircase corner: from X to the next point's X, the components above end at Y.
    /// </summary>
    private struct InsertionPoint
    {
      public double X;
      public double Y;

      public InsertionPoint(double x, double y)
      {
        X = x;
        Y = y;
      }
    }

    /// <summary>
    /// A stack whose head is the list's last point. From tail to head X grows and Y strictly falls,
    /// because Prune removes any point whose Y does not exceed a new level.
    /// </summary>
    private class InsertionList : IEnumerable<InsertionPoint>
    {
      private List<InsertionPoint> mInsertionPoints;

      public int Count => mInsertionPoints.Count;

      public double X => Left;
      public double Y => Top;

      public double Width => Right - Left;
      public double Height => Bottom - Top;

      public double Left => mInsertionPoints[0].X;
      public double Right => PeekHead().X;
      public double Top => PeekHead().Y;
      public double Bottom => mInsertionPoints[0].Y;

      public InsertionList()
        : this(new InsertionPoint(0, 0))
      {
      }

      public InsertionList(InsertionPoint origin)
      {
        mInsertionPoints = new List<InsertionPoint>();
        mInsertionPoints.Add(origin);
      }

      /// <summary>
      /// Feeds the row's components left to right through Update, starting from a point at the
      /// row's origin. Example: row at (0,0), widths 10, 10, heights 8, 5 give (0,8), (10,5),
      /// (20,0), head last.
      /// </summary>
      public InsertionList(RowStruct row)
        : this(new InsertionPoint(row.X, row.Y))
      {
        for (int i = 0; i < row.CompInfoCount; i++)
        {
          IComponentInfo compInfo = row.CompInfo(i);
          double fudge = 0;
          Update(row.CompInfoX(i), compInfo.Width + fudge, compInfo.Height);
        }
      }

      /// <summary>
      /// Points are structs, so the new list is independent of this one.
      /// </summary>
      public InsertionList(InsertionList insertionList)
      {
        mInsertionPoints = new List<InsertionPoint>(insertionList.Count);
        foreach (InsertionPoint ip in insertionList.mInsertionPoints)
        {
          mInsertionPoints.Add(ip);
        }
      }

      public InsertionList Copy()
      {
        return new InsertionList(this);
      }

      /// <summary>
      /// Replaces the head, where the component starts, with a point at its bottom edge and a new
      /// head at its right end at the old head's Y. The bottom point is skipped when Prune already
      /// left one there.
      /// </summary>
      public InsertionPoint Update(double compInfoX, double compInfoWidth, double compInfoHeight)
      {
        InsertionPoint ipHead = PopHead();
        double ipHeadY = ipHead.Y;
        double candY = ipHeadY + compInfoHeight;
        double candX = compInfoX + compInfoWidth;
        bool pruning = Prune(candY);
        if (!pruning)
        {
          mInsertionPoints.Add(new InsertionPoint(ipHead.X, candY));
        }

        InsertionPoint nextIp = new InsertionPoint(candX, ipHeadY);
        mInsertionPoints.Add(nextIp);
        return nextIp;
      }

      /// <summary>
      /// Pops head points with Y at most pruneLevel and, if any went, puts back one at pruneLevel
      /// with the leftmost popped X. Example: (0,8), (10,5), (20,0) pruned at 6 gives (0,8),
      /// (10,6).
      /// </summary>
      public bool Prune(double pruneLevel)
      {
        int n = 0;
        InsertionPoint ipPrune = new InsertionPoint();
        while (mInsertionPoints.Count > 0)
        {
          // stop once we hit an ip that is raised too high
          if (PeekHead().Y > pruneLevel)
          {
            break;
          }

          // keep track of the last point popped
          n++;
          ipPrune = PopHead();
        }

        if (n > 0)
        {
          // insert a replacement so we are compatible with Update()
          mInsertionPoints.Add(new InsertionPoint(ipPrune.X, pruneLevel));
        }

        return n > 0;
      }

      public InsertionPoint PeekHead()
      {
        return mInsertionPoints[mInsertionPoints.Count - 1];
      }

      public InsertionPoint PopHead()
      {
        InsertionPoint ip = mInsertionPoints[mInsertionPoints.Count - 1];
        mInsertionPoints.RemoveAt(mInsertionPoints.Count - 1);
        return ip;
      }

      public InsertionPoint this[int i]
      {
        get
        {
          // start from the end and go back
          int j = mInsertionPoints.Count - i - 1;
          return mInsertionPoints[j];
        }
      }

      public IEnumerator<InsertionPoint> GetEnumerator()
      {
        int i = mInsertionPoints.Count;
        while (i > 0)
        {
          i--;
          yield return mInsertionPoints[i];
        }
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }
    }
  }
}
