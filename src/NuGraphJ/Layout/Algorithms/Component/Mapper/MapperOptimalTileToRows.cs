/*
 * Chooses a row width for tiling components by giving a bisection search a delegate that lays the
 * components out at any trial width with MapperFixedWidthTileToSubRows, then returns the mapping
 * the search yields. Mapping stores the input in mSortedCompInfos, which GetFixedWidthMapping
 * reads on every trial. Mapping must therefore set it before any trial runs, and the sequence is
 * enumerated many times.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    public class MapperOptimalTileToRows<TMapping> : IComponentMapper<TMapping>
        where TMapping : class,IComponentMapping
    {
        private double mDesiredAspectRatio;
        private bool mSubRowPacking;

        private IEnumerable<IComponentInfo> mSortedCompInfos;

        private IComponentMappingFactory<TMapping> mMappingFactory;

        public double DesiredAspectRatio { get { return mDesiredAspectRatio; } }
        public bool SubRowPacking { get { return mSubRowPacking; } }

        public MapperOptimalTileToRows(double desiredAspectRatio, IComponentMappingFactory<TMapping> mappingFactory)
            : this(desiredAspectRatio, false, mappingFactory)
        {
        }

        public MapperOptimalTileToRows(double desiredAspectRatio, bool subRowPacking, IComponentMappingFactory<TMapping> mappingFactory)
        {
            mDesiredAspectRatio = desiredAspectRatio;
            mSubRowPacking = subRowPacking;
            mSortedCompInfos = null;
            mMappingFactory = mappingFactory;
            
        }
        
    #region IComponentMapper Members

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            mSortedCompInfos = compInfos;

            double minWidth = double.MaxValue;
            double maxWidth = 0;
            double totalWidth = 0;

            // On empty input, minWidth stays double.MaxValue while maxWidth and totalWidth stay 0.
            foreach (IComponentInfo compInfo in mSortedCompInfos)
            {
                totalWidth += compInfo.Width;
                maxWidth = Math.Max(maxWidth, compInfo.Width);
                minWidth = Math.Min(minWidth, compInfo.Width);
            }


            FixedWidthMapping<TMapping> fixedWidthMapping = new FixedWidthMapping<TMapping>(GetFixedWidthMapping);
            // The search receives the widest component and the total width, which per
            // SnapToCumulativeWidthGrid's summary bound the widths considered. Half the narrowest
            // width is passed as well.
            BisectionWidthAdjuster<TMapping> optimizer = new BisectionWidthAdjuster<TMapping>(
                fixedWidthMapping,
                DesiredAspectRatio,
                 maxWidth,
                 totalWidth,
                0.5 * minWidth,
                0.01,
                22
                 );

            TMapping bestMapping = optimizer.Compute();
            bestMapping = this.SnapToCumulativeWidthGrid(bestMapping, minWidth, maxWidth);         

            return bestMapping;
        }
        #endregion

        private TMapping GetFixedWidthMapping(double width)
        {
            // Each trial builds a fresh fixed-width mapper with the trial width and the subrow
            // setting, so trials share no packing state.
            MapperFixedWidthTileToSubRows<TMapping> mapper = new MapperFixedWidthTileToSubRows<TMapping>(width, SubRowPacking, mMappingFactory);            
            TMapping mapping = mapper.Mapping(mSortedCompInfos);
            return mapping;
        }


        /// <summary>
        /// Instead of allowing arbitrary width between [maxWidth,totalWidth], snaps the width
        /// to cumulativeWidth(i) where cumulativeWidth(i) is the sum of the width[j] for j between [0,i]
        /// </summary>
        /// <returns>The mapping</returns>
        private TMapping SnapToCumulativeWidthGrid(TMapping bestMapping, double minWidth, double maxWidth)
        {
            // The loop walks prefix sums of widths, keeping the largest sum not above the
            // mapping's width and stopping once a sum reaches it. With widths 3, 4, 5 and a
            // mapping 8 wide, snappedWidth ends at 7. If even the first width exceeds the
            // mapping's width, snappedWidth stays at minWidth.
            double snappedWidth = minWidth;
            //find the greatest "snap-width" <= bestMapping.Width
            double cumulativeWidth = 0;
            foreach (IComponentInfo compInfo in mSortedCompInfos)
            {
                cumulativeWidth += compInfo.Width;
                if (cumulativeWidth <= bestMapping.Width)
                {
                    snappedWidth = cumulativeWidth;
                }
                if (cumulativeWidth >= bestMapping.Width)
                    break;
            }
            return bestMapping;
        }

    }
}
