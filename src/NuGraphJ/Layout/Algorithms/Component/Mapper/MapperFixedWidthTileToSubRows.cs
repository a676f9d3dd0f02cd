using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using System.Linq;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    /// <summary>
    /// Previously called Bin Packing Alg
    /// </summary>
    public class MapperFixedWidthTileToSubRows<TMapping> : IComponentMapper<TMapping>
        where TMapping : class,IComponentMapping
    {
        private bool mPackSubRows;
        private double mMaximumWidth;
        private IComponentMappingFactory<TMapping> mMappingFactory;

        public bool PackSubRows { get { return mPackSubRows; } }
        public double MaximumWidth { get { return mMaximumWidth; } }

        /// <summary>
        /// Construct a <c>MapperFixedWidthTileToSubRows</c> using the given constraints.
        /// </summary>
        /// <param name="maximumWidth">The maximum width that may be given to a main-row</param>
        /// <param name="mappingFactory"></param>
        public MapperFixedWidthTileToSubRows(double maximumWidth, IComponentMappingFactory<TMapping> mappingFactory)
            : this(maximumWidth, true, mappingFactory)
        {
        }


        /// <summary>
        /// Construct a <c>MapperFixedWidthTileToSubRows</c> using the given constraints.
        /// </summary>
        /// <param name="maximumWidth">The maximum width that may be given to a main-row</param>
        /// <param name="packSubRows">true if sub-rows are to be packed, false otherwise</param>
        /// <param name="mappingFactory"></param>
        public MapperFixedWidthTileToSubRows(double maximumWidth, bool packSubRows, IComponentMappingFactory<TMapping> mappingFactory)
        {
            mMaximumWidth = maximumWidth;
            mPackSubRows = packSubRows;
            mMappingFactory = mappingFactory;
        }

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            double maximumWidth = MaximumWidth;

            List<IComponentInfo> compInfoList = new List<IComponentInfo>();
            foreach (IComponentInfo compInfo in compInfos)
            {
                // A component wider than the requested width raises the row width to its own, so
                // every component fits some main-row and the loop below always advances.
                maximumWidth = Math.Max(maximumWidth, compInfo.Width);
                compInfoList.Add(compInfo);
            }

                TMapping mapping = mMappingFactory.CreateMapping();
                // Each call packs one main-row plus any sub-rows under it and returns how many
                // components it consumed, which moves i on to the first unplaced component.
                for (int i = 0; i < compInfoList.Count; i += DoPackMainRow(i, compInfoList, mapping, maximumWidth)) ;

                return mapping;

        }

        /// <summary>
        /// This method packs components into main-rows
        /// </summary>
        /// <param name="startIndex">The index in list at which main-row starts</param>
        /// <param name="allCompInfos">The entire list of component-infos</param>
        /// <param name="mapping">the mapping to which the main-row is added</param>
        /// <param name="maximumWidth">The width available to the main-row</param>
        /// <returns></returns>
        private int DoPackMainRow(int startIndex, List<IComponentInfo> allCompInfos, TMapping mapping, double maximumWidth)
        {           
            //pack the main-row
            RowStruct mainRow = new RowStruct(startIndex, allCompInfos, 0, mapping.Height, maximumWidth);
            // Spreads the main-row over the full maximum width; its DeltaX is later reused as the
            // shift for the sub-row blocks.
            mainRow.JustifyHorizontal();
            mainRow.AddToMapping(mapping);
            
            int numMainRowComps = mainRow.CompInfoCount;
            // Components are taken strictly in list order, so index is the first component not yet
            // placed.
            int index = startIndex + numMainRowComps;

            //finish here if no more components or subrows are disabled
            if (index == allCompInfos.Count || !mPackSubRows)
                return numMainRowComps;

            //pack stuff into the spaces below the main row
            SubRowPacking optimalPacking = new SubRowPacking(mainRow);
            InsertionList optimalInsertionList = new InsertionList(mainRow);

            // Each pass drops the rightmost insertion point and retries on a copy, so every
            // starting point left of it is tried once; the packing that places the most components
            // wins, and ties keep the earlier one.
            while (optimalInsertionList.Count > 2)
            {
                optimalInsertionList.PopHead();
                SubRowPacking packing = DoPackSubRows(index, allCompInfos, optimalInsertionList.Copy(), mainRow);
                if (packing.CompCount > optimalPacking.CompCount)
                {
                    optimalPacking = packing;
                }
            }

            if (optimalPacking.CompCount > 0)
            {
                optimalPacking.Justify();
                optimalPacking.AddToMapping(mapping);

                // The count returned includes the sub-row components so the caller skips over them
                // as well.
                numMainRowComps += optimalPacking.CompCount;
            }
            return numMainRowComps;

        }

        /// <summary>
        /// This method packs subrows (components below the main-row) into the 
        /// spaces below the main-row, left-to-right
        /// </summary>
        /// <param name="startIndex">the index in <c>allCompInfos at which to start packing</c></param>
        /// <param name="allCompInfos">the list of components to pack</param>
        /// <param name="insertionList">the insertion list for the subrow packing</param>
        /// <param name="mainRow">the main row, used to calculate the maximum height of the group</param>
        /// <returns></returns>
        private SubRowPacking DoPackSubRows(int startIndex, List<IComponentInfo> allCompInfos, InsertionList insertionList, RowStruct mainRow)
        {
            double maxWidth = mainRow.MaxWidth;
            // Sub-rows must stay above the bottom of the main-row, so the main-row's tallest
            // component bounds the whole group.
            double bottomLimit = mainRow.Bottom;

            int index = startIndex;            
            SubRowPacking subPack = new SubRowPacking(mainRow);
 
            while (index < allCompInfos.Count && insertionList.Count > 1)
            {
                //find the insertion point
                InsertionPoint ip = SelectInsertionPoint(insertionList, index, allCompInfos, maxWidth, bottomLimit);
                // The six-argument constructor marks the row as a sub-row, which limits it by
                // bottomLimit as well as the right edge.
                RowStruct row = new RowStruct(index, allCompInfos, ip.X, ip.Y, maxWidth,bottomLimit);

                // Advance before the checks so the count stays consistent with what PopulateRow
                // took.
                index += row.CompInfoCount;
                if (row.CompInfoCount == 0)
                {
                    if (ip.Y + allCompInfos[index].Height > bottomLimit)
                        break;
                    break;
                }

                if (row.FilledWidthFraction < 0 && index < allCompInfos.Count)
                    break;

                subPack.AddSubRow(row);
                // Points at or above the new row's bottom can no longer hold anything, so they
                // collapse to one point at that level.
                insertionList.Prune(row.Bottom);        
            }
            return subPack;
        }

        /// <summary>
        /// This method optimally selects the next place to try packing in the spaces below the main-row
        /// </summary>
        /// <param name="insertionList">the insertion points to choose from</param>
        /// <param name="startIndex">The index of the component I will be packing</param>
        /// <param name="allCompInfos">The category list of components</param>
        /// <param name="rightLimit">The right-hand limit on placing the next component</param>
        /// <param name="bottomLimit"></param>
        /// <returns>The selected insertion point</returns>
        private InsertionPoint SelectInsertionPoint(InsertionList insertionList, int startIndex, List<IComponentInfo> allCompInfos, double rightLimit, double bottomLimit)
        {
            InsertionPoint ip = insertionList[0];
            // x0 holds the Y of the starting point, and the loop compares it with the Y of later
            // points.
            double x0 = ip.Y;
            double componentHeight = allCompInfos[startIndex].Height;
            //select the best insertion point - do not select the last one, RowStruct will
            //not let me
            while (insertionList.Count > 2)
            {
                InsertionPoint ip1 = insertionList[1];
                double bottom = bottomLimit - ip1.Y;

                // Stop moving right once the next point has too little height left under the
                // main-row for this component.
                if (componentHeight > bottom)
                    break;
                double width = ip1.Y - x0;
                // Stop once the next point is more than 30 units below the starting level.
                if (width > 30)
                    break;

                insertionList.PopHead();
                ip = insertionList[0];
            }
            return ip;
        }

        #region RowStruct

        /// <summary>
        /// This struct represents a row (either main row or sub-row)
        /// </summary>
        private class RowStruct
        {
            private double mX;
            private double mY;
            private double mWidth;
            private double mHeight;
            private double mMaxWidth, mMaxHeight;
            private double mTotalCompWidth;
            private double mTotalCompArea;
            private bool mIsSubRow;
            private bool mIsLastRow;

            private double mShiftX;
            private double mDeltaX;

            private List<IComponentInfo> mCompInfos;
            private List<double> mCompInfoX;

            public double X { get { return mX; } }
            public double Y { get { return mY; } }
            public double Width { get { return mWidth; } }
            public double Height { get { return mHeight; } }
            public double Left { get { return mX; } }
            public double Right { get { return mX + mWidth; } }
            public double Top { get { return mY; } }
            public double Bottom { get { return mY + mHeight; } }
            public double MaxWidth { get { return mMaxWidth; } }
            public double MaxHeight { get { return mMaxHeight; } }
            public double TotalCompWidth { get { return mTotalCompWidth; } }
            public double TotalCompArea { get { return mTotalCompArea; } }
            public int CompInfoCount { get { return mCompInfos.Count; } }
            public IComponentInfo CompInfo(int i) { return mCompInfos[i]; }
            public double CompInfoX(int i) { return mCompInfoX[i]; }
            public double CompInfoY(int i) { return mY; }
            public double FilledWidthFraction { get { return mTotalCompWidth / mWidth; } }
            public double FilledAreaFraction { get { return mTotalCompArea / (mWidth * mHeight); } }
            public bool IsSubRow { get { return mIsSubRow; } }
            public bool IsLastRow { get { return mIsLastRow; } }
            public double ShiftX { get { return mShiftX; } }
            public double DeltaX { get { return mDeltaX; } }

            public RowStruct(int startIndex, List<IComponentInfo> allCompInfos, double x, double y, double rightLimit)
                : this(startIndex, allCompInfos, x, y, rightLimit, double.MaxValue, false)
            {
            }

            public RowStruct(int startIndex, List<IComponentInfo> allCompInfos, double x, double y, double rightLimit, double bottomLimit)
                : this(startIndex, allCompInfos, x, y, rightLimit, bottomLimit, true)
            {
            }

            /// <summary>
            /// A main-row gets an unbounded height limit, so only its width decides where it ends.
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

            public void ShiftY(double y)
            {
                mY = y;
            }

            /// <summary>
            /// fills in relevant info about this group
            ///     count
            ///     width
            ///     height
            ///     a list of what is in it
            /// </summary>
            /// <param name="allCompInfos">the entire category list</param>
            /// <param name="startIndex">the index of the category list at which to start</param>
            private void PopulateRow(List<IComponentInfo> allCompInfos, int startIndex)
            {
                mTotalCompArea = 0;
                mTotalCompWidth = 0;

                double tempWidth = 0;
                int i;
                for (i = startIndex; i < allCompInfos.Count; i++)
                {
                    IComponentInfo compInfo = allCompInfos[i];
                    tempWidth += compInfo.Width;
                    // The first component that would overflow either limit ends the row; later
                    // smaller ones are not tried, which keeps list order.
                    if (tempWidth > mMaxWidth || compInfo.Height > mMaxHeight)
                    {
                        break;
                    }

                    mCompInfos.Add(compInfo);
                    mCompInfoX.Add(mX + mWidth);

                    mWidth = tempWidth;
                    mHeight = Math.Max(mHeight, compInfo.Height);
                    mTotalCompWidth = mWidth;

                    mTotalCompArea += compInfo.Width * compInfo.Height;
                }
                int nextIndex = startIndex + CompInfoCount;
                // A last row is left-aligned with no spreading, so a short final row is not
                // stretched across the width.
                mIsLastRow = (nextIndex == allCompInfos.Count);
            }

            public void JustifyHorizontal()
            {
                JustifyHorizontal(0);
            }

            public void JustifyHorizontal(double shiftX)
            {
                double wasteWidth = Math.Max(mMaxWidth - mWidth, 0);
                // The shift can never exceed the unused width, so the row stays inside its limit.
                mShiftX = Math.Min(shiftX, wasteWidth);

                //justification
                if (mIsSubRow && mCompInfos.Count == 1 && !mIsLastRow)
                {
                    // A lone component in a sub-row that is not the last is pushed against the
                    // right edge.
                    mShiftX = mMaxWidth - mTotalCompWidth;
                }

                if (mCompInfos.Count <= 1 || mIsLastRow)
                    mDeltaX = 0;
                else
                {
                    double tempWw = wasteWidth - mShiftX;
                    // The remaining slack is shared between the gaps; for example, 3 components
                    // with 40 slack and no shift give a gap of 20.
                    mDeltaX = tempWw / (mCompInfos.Count - 1);
                }

                double x = mX + mShiftX;
                for (int i = 0; i < mCompInfos.Count; i++)
                {
                    mCompInfoX[i] = x;
                    IComponentInfo compInfo = mCompInfos[i];
                    x += mDeltaX + compInfo.Width;
                }
                // After justification the row claims its whole allowed width, so
                // FilledWidthFraction is measured against MaxWidth from here on.
                mWidth = mMaxWidth;
            }

            public void AddToMapping(TMapping mapping)
            {
                for (int i = 0; i < mCompInfos.Count; i++)
                {
                    IComponentInfo compInfo = mCompInfos[i];
                    MappedComponentInfo mci = new MappedComponentInfo(mCompInfoX[i], mY, compInfo);
                    mapping.AddMappedComponent(mci);
                }
            }
        }

        #endregion

        #region SubRowPacking

        /// <summary>
        /// this class encapsulates a good packing of components in a row
        /// </summary>
        private class SubRowPacking
        {
            private RowStruct mMainRow;
            private List<RowStruct> mSubRows;
            private int mCompCount;

            public RowStruct MainRow { get { return mMainRow; } }
            public int CompCount { get { return mCompCount; } }
            public int RowCount { get { return mSubRows.Count; } }
            public RowStruct SubRow(int i) { return mSubRows[i]; }

            public double FilledWidthFraction
            {
                get
                {
                    double comps = 0;
                    double width = 0;
                    foreach (RowStruct row in mSubRows)
                    {
                        comps += row.TotalCompWidth;
                        width += row.Width;
                    }
                    return comps / width;
                }
            }
            public double FilledAreaFraction
            {
                get
                {
                    double comps = 0;
                    double area = 0;
                    foreach (RowStruct row in mSubRows)
                    {
                        comps += row.TotalCompArea;
                        area += row.Width * row.Height;
                    }
                    return comps / area;
                }
            }

            /// <summary>
            /// Initialises a sub-row packing for a certain main-row
            /// </summary>
            /// <param name="mainRow">The main-row</param>
            public SubRowPacking(RowStruct mainRow)
            {
                mMainRow = mainRow;
                mCompCount = 0;
                mSubRows = new List<RowStruct>();
            }

            /// <summary>
            /// Add this subrow to this pack and increment component count by number of components in the subrow
            /// </summary>
            /// <param name="subRow">a subrow</param>
            public void AddSubRow(RowStruct subRow)
            {
                mSubRows.Add(subRow);
                mCompCount += subRow.CompInfoCount;
            }


            public void Justify()
            {
                // Blocks are runs of sub-rows that step rightwards; each block is justified on its
                // own.
                List<int> subRowBlockBoundaries = FindSubRowBlocks();

                int k0 = 0;
                for (int i = 0; i < subRowBlockBoundaries.Count; i++)
                {
                    int k1 = subRowBlockBoundaries[i];
                    JustifySubRowBlockHorizontal(k0, k1, mMainRow.DeltaX);
                    k0 = k1;
                }

                k0 = 0;
                // The last block is left out of vertical spreading because there is no following
                // row to measure a gap to.
                for (int i = 0; i < subRowBlockBoundaries.Count - 1; i++)
                {
                    int k1 = subRowBlockBoundaries[i];
                    JustifySubRowBlockVertical(k0, k1);
                    k0 = k1;
                }
            }

            /// <summary>
            /// Find the ranges of sub-rows that are to be justified separately
            /// </summary>
            /// <returns>The indices in subRows at which a block of subrows stops</returns>
            private List<int> FindSubRowBlocks()
            {
                List<int> boundaries = new List<int>();
                double x0 = mSubRows[0].X;
                //This loop finds where subrow gathering may end and
                //be justified - These are the spots where subRow[i].X < x0
                for (int i = 1; i < mSubRows.Count; i++)
                {
                    // A sub-row starting left of the previous block start begins a new block
                    // underneath it.
                    if (mSubRows[i].X < x0)
                    {
                        boundaries.Add(i);
                        x0 = mSubRows[i].X;
                    }
                }
                boundaries.Add(mSubRows.Count);
                return boundaries;
            }

            /// <summary>
            /// Finds the amount they can be shifted right and how much each component within
            /// can be spread
            /// </summary>
            /// <param name="k0">the start of the block in subRows</param>
            /// <param name="k1">the end of the block in subRows</param>
            /// <param name="deltaX">the amount each component can be spread/shifted right</param>
            private void JustifySubRowBlockHorizontal(int k0, int k1, double deltaX)
            {
                double minWasteWidth = double.MaxValue;
                for (int k = k0; k < k1; k++)
                {
                    RowStruct row = mSubRows[k];
                    // The whole block shifts by the same amount, so the narrowest slack among its
                    // rows sets the limit.
                    minWasteWidth = Math.Min(minWasteWidth, row.MaxWidth - row.Width);
                }

                double shiftX = Math.Min(deltaX, minWasteWidth);
                for (int k = k0; k < k1; k++)
                {
                    RowStruct row = mSubRows[k];
                    row.JustifyHorizontal(shiftX);
                }
            }

            private void JustifySubRowBlockVertical(int k0, int k1)
            {
                double y0 = mSubRows[k0].Top;
                // The gap between this block's last row and the next block's first row is shared
                // out above each row; for example, a 30 gap over 3 rows adds 10 above each.
                double wasteHeight = Math.Max(mSubRows[k1].Top - mSubRows[k1 - 1].Bottom, 0);
                double deltaY = wasteHeight / (k1 - k0);
                double y = y0 + deltaY;
                for (int k = k0; k < k1; k++)
                {
                    RowStruct row = mSubRows[k];
                    row.ShiftY(y);
                    y += deltaY + row.Height;
                }
            }


            /// <summary>
            /// Fills nasty air gaps underneath last subrow
            /// </summary>
            private void JustifyVertical()
            {
                //With at most one sub-row there is nothing to justify vertically
                if (mSubRows.Count <= 1)
                {
                    return;
                }

                double bottom = mSubRows[mSubRows.Count - 1].Bottom;
                double wasteHeight = Math.Max(mMainRow.Bottom - bottom, 0);
                double top = mSubRows[0].Top;
                // Each gap is capped at 20 so that a large leftover height does not scatter the
                // rows.
                double deltaY = Math.Min(wasteHeight / mSubRows.Count, 20);
                double y = top + deltaY;
                for (int i = 0; i < mSubRows.Count; i++)
                {
                    RowStruct row = mSubRows[i];
                    row.ShiftY(y);
                    y += deltaY + row.Height;
                }
            }


            #region IComponentMapping Members


            public void AddToMapping(TMapping mapping)
            {
                foreach (RowStruct row in mSubRows)
                {
                    row.AddToMapping(mapping);
                }
            }

            #endregion
        }

        #endregion

        #region InsertionList

        /// <summary>
        /// Used in packing subrows into spaces under a main-row
        /// (the most interesting code here is <c>void Update(double x, double y);</c>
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

        private class InsertionList
        {
            private List<InsertionPoint> mInsertionPoints;

            public int Count { get { return mInsertionPoints.Count; } }

            /// <summary>
            /// Left and Bottom come from the first-stored point, Right and Top from the head, the
            /// last-stored point.
            /// </summary>
            public double X { get { return Left; } }
            public double Y { get { return Top; } }
            public double Width { get { return Right - Left; } }
            public double Height { get { return Bottom - Top; } }
            public double Left { get { return mInsertionPoints[0].X; } }
            public double Right { get { return PeekHead().X; } }
            public double Top { get { return PeekHead().Y; } }
            public double Bottom { get { return mInsertionPoints[0].Y; } }

            public InsertionList()
                : this(new InsertionPoint(0, 0))
            {
            }

            public InsertionList(InsertionPoint origin)
            {
                mInsertionPoints = new List<InsertionPoint>();
                mInsertionPoints.Add(origin);
            }

            public InsertionList(RowStruct row)
                : this(new InsertionPoint(row.X, row.Y))
            {
                for (int i = 0; i < row.CompInfoCount; i++)
                {
                    IComponentInfo ci = row.CompInfo(i);
                    double d = 0;
                    // The component's right edge becomes a new point at the old level, and a point
                    // at the component's bottom is added unless pruning already made one.
                    Update(row.CompInfoX(i), ci.Width + d, ci.Height);
                }
            }

            public InsertionList(InsertionList insertionList)
            {
                mInsertionPoints = new List<InsertionPoint>(insertionList.Count);
                foreach (InsertionPoint point in insertionList.mInsertionPoints)
                {
                    mInsertionPoints.Add(point);
                }
            }

            public InsertionList Copy()
            {
                return new InsertionList(this);
            }

            /// <summary>
            /// The interesting stuff: when I add a component to an insertion point, 
            /// I create two new ones like so: 
            ///                   XXXXXX
            ///  X--X             XCCCCC
            ///    X--X  =>  X--X XCCCCC
            ///       X--X      X------X
            ///   
            /// X : an insertion point, C : a component I am adding
            /// all legal insertion Y's are the max y = y0 + height
            /// 
            /// In this method it is very important to do the spreadingX first, and prune level Y second
            /// so as to not collide the new Y with an old YSpreading
            /// </summary>
            /// <param name="compInfoX">the x position of the component</param>
            /// <param name="compInfoWidth">the width of the component</param>
            /// <param name="compInfoHeight">the height of the component</param>
            public InsertionPoint Update(double compInfoX, double compInfoWidth, double compInfoHeight)
            {
                InsertionPoint oldInsertionPoint = PopHead();

                double y = oldInsertionPoint.Y;
                double y1 = y + compInfoHeight;
                double x1 = compInfoX + compInfoWidth;

                // Pruning comes before adding the point below the component, so the new level does
                // not clash with an older point at the same height.
                bool pruned = Prune(y1);

                if (!pruned)
                    mInsertionPoints.Add(new InsertionPoint(oldInsertionPoint.X, y1));


                InsertionPoint newInsertionPoint = new InsertionPoint(x1, y);
                mInsertionPoints.Add(newInsertionPoint);

                return newInsertionPoint;
            }



            /// <summary>
            /// Gets rid of any insertion points that would be pointless to insert at
            /// any lower than or equal pruneLevel
            /// </summary>
            /// <param name="pruneLevel">A y point</param>
            /// <returns>true if any pruning occurred, false otherwise</returns>
            public bool Prune(double pruneLevel)
            {
                int n = 0;
                InsertionPoint tempIp = new InsertionPoint(0, 0);
                while (mInsertionPoints.Count > 0)
                {
                    if (PeekHead().Y > pruneLevel)
                        break;
                    n++;
                    tempIp = PopHead();
                }
                if (n > 0)
                    mInsertionPoints.Add(new InsertionPoint(tempIp.X, pruneLevel));

                return n > 0;
            }

            /// <summary>
            /// Get the insertion point with the largest x value
            /// </summary>
            /// <returns>The last insertion point in the list</returns>
            public InsertionPoint PeekHead()
            {
                return mInsertionPoints[mInsertionPoints.Count - 1];
            }

            /// <summary>
            /// Get and remove the last insertion point from the list
            /// </summary>
            /// <returns>The last inseriton point in the list</returns>
            public InsertionPoint PopHead()
            {
                InsertionPoint ip = mInsertionPoints[mInsertionPoints.Count - 1];
                NgList.RemoveAt(mInsertionPoints, mInsertionPoints.Count - 1);
                return ip;
            }

            /// <summary>
            /// An indexer for ease of viewing what is in here
            /// </summary>
            /// <param name="i">An index i between 0 and this.Count - 1</param>
            /// <returns>The i-th insertion point</returns>
            public InsertionPoint this[int i]
            {
                get
                {
                    // Index 0 is the head, the last-stored point, so callers count back from the
                    // most recently added point.
                    int index = mInsertionPoints.Count - i - 1;
                    return mInsertionPoints[index];
                }
            }

            /// <summary>
            /// Iterates from largest y to smallest y
            /// </summary>
            public IEnumerable<InsertionPoint> Points
            {
                get
                {
                    int k = mInsertionPoints.Count;
                    while (k > 0)
                    {
                        k--;
                        yield return mInsertionPoints[k];
                    }
                }
            }
        }

        #endregion

    }
}
