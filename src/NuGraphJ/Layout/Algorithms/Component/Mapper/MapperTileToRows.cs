/*
 * Packs components into horizontal rows, then returns their positions. Components are taken in the
 * order given, and each is added to the row that brings the bounding box closest to the desired
 * aspect ratio. Mapping groups the components using FindBestRow and RowStruct. It then stacks the
 * rows top to bottom and lays out each row's components left to right. Rows and components are
 * only ever appended, so input order fixes both the row order and the order within each row.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper
{
    using System;
    using System.Collections.Generic;

    public class MapperTileToRows<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping
    {
        /// <summary>
        /// One row being built: it keeps the components in the order they were added, with the
        /// row's total width, tallest height and summed component area.
        /// </summary>
        private class RowStruct
        {
            double mWidth;
            double mMaxHeight;
            double mComponentArea;
            List<IComponentInfo> mComponents;

            public double Width { get { return mWidth; } }
            public double MaxHeight { get { return mMaxHeight; } }
            public double ComponentArea { get { return mComponentArea; } }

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
                // The row is as tall as its tallest component and as wide as its components side
                // by side.
                mMaxHeight = Math.Max(mMaxHeight, compInfo.Height);
                mWidth += compInfo.Width;
                mComponentArea += compInfo.Width * compInfo.Height;
            }

            public int ComponentCount
            {
                get { return mComponents.Count; }
            }

            public IEnumerable<IComponentInfo> Components { get { return mComponents; } }
        }

        private double mDesiredAspectRatio;
        private IComponentMappingFactory<TMapping> mMappingFactory;

        public double DesiredAspectRatio { get { return mDesiredAspectRatio; } }

        public MapperTileToRows(double desiredAspectRatio, IComponentMappingFactory<TMapping> mappingFactory)
        {
            mDesiredAspectRatio = desiredAspectRatio;
            mMappingFactory = mappingFactory;
        }

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
        {
            List<RowStruct> rows = new List<RowStruct>();

            foreach (IComponentInfo ci in compInfos)
            {
                // A null result means that starting a new row scores at least as well as any
                // existing row.
                RowStruct row = FindBestRow(ci, rows);
                if (row == null)
                {
                    row = new RowStruct();
                    rows.Add(row);
                }
                row.AddComponent(ci);
            }

            // Second pass: each row starts at x = 0 and at the y where the previous row ended.
            TMapping mapping = mMappingFactory.CreateMapping();
            double y = 0.0;
            foreach (RowStruct r in rows)
            {
                double x = 0.0;
                foreach (IComponentInfo ci in r.Components)
                {
                    // Every component in a row gets the row's y, so components are top-aligned and
                    // shorter ones leave a gap below.
                    MappedComponentInfo mci = new MappedComponentInfo(x, y, ci);
                    mapping.AddMappedComponent(mci);
                    x += ci.Width;
                }
                // The next row starts below this row's tallest component.
                y += r.MaxHeight;
            }
            return mapping;
        }

        /// <summary>
        /// Returns the row whose extended bounding box scores highest, or null to start a new row.
        /// For example, with desired ratio 1 and three 10x10 components, the second scores 0.5 both
        /// ways and the tie gives a new row. For the third, a new row scores 1/3, while row 0
        /// becomes 20x20 and scores 1, so row 0 wins.
        /// </summary>
        private RowStruct FindBestRow(IComponentInfo compInfo, List<RowStruct> rows)
        {
            double mappingWidth = 0.0;
            double mappingHeight = 0.0;
            double mappingComponentArea = 0.0;

            // The current bounding box is as wide as the widest row and as tall as all row heights
            // added together.
            foreach (RowStruct row in rows)
            {
                mappingWidth = Math.Max(mappingWidth, row.Width);
                mappingHeight += row.MaxHeight;
                mappingComponentArea += row.ComponentArea;
            }

            RowStruct bestRow = null;
            // The baseline scores the component placed in a new row at the bottom. No total area
            // is passed, so only aspect ratio counts.
            double bestEff = MapperUtilities.AdjustedEfficiency(Math.Max(mappingWidth, compInfo.Width), mappingHeight + compInfo.Height, DesiredAspectRatio);
            foreach (RowStruct row in rows)
            {
                double w = Math.Max(mappingWidth, row.Width + compInfo.Width);
                // Appending to a row widens that row and raises the total height only by how much
                // the component exceeds the row's current height.
                double h = mappingHeight;
                if (compInfo.Height > row.MaxHeight)
                    h += compInfo.Height - row.MaxHeight;
                double newEff = MapperUtilities.AdjustedEfficiency(w, h, DesiredAspectRatio);
                // Strict comparison: on a tie the new row, or the earlier row, is kept.
                if (newEff > bestEff)
                {
                    bestEff = newEff;
                    bestRow = row;
                }
            }
            return bestRow;
        }
    }
}
