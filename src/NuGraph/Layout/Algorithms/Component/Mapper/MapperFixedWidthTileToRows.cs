/*
 * Places components in rows from left to right in input order, starting a new row whenever the
 * next component would make the row wider than a width limit. Mapping first groups the components
 * into rows with RowStruct, which sums widths and keeps the tallest height. It then walks the rows
 * top to bottom to set positions in a new TMapping. The input sequence is enumerated twice, so it
 * must yield the same components in the same order each time.
 */
using System;
using System.Collections.Generic;

using function = System.Func<System.Collections.Generic.IEnumerable<i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper.IComponentInfo>, i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper.IComponentMapping>;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper {
    public class MapperFixedWidthTileToRows<TMapping> :
        IComponentMapper<TMapping> where TMapping:class,IComponentMapping,new() {
        private double mMaximumWidth;
        public double MaximumWidth {
            get {
                return mMaximumWidth;
            }
        }

        public MapperFixedWidthTileToRows(double maximumWidth) {
            mMaximumWidth = maximumWidth;
        }

        public TMapping Mapping(IEnumerable<IComponentInfo> compInfos) {
            // The limit is raised to the widest component so that every component fits in a row; a
            // component wider than MaximumWidth ends up in a row of its own.
            double maxWidth = MaximumWidth;
            foreach (IComponentInfo ci in compInfos)
                maxWidth = Math.Max(maxWidth, ci.Width);
            // first, group the components into rows no wider than the maximum width
            // the height of each row is determined by its tallest component
            var rows = new List<RowStruct>();
            RowStruct row = null;
            double maxrowwidth = 0;
            foreach (IComponentInfo ci in compInfos) {
                // Greedy: a finished row is never revisited, so a narrow component later in the
                // sequence does not fill a gap in an earlier row.
                if (row == null || row.Width + ci.Width > maxWidth) {
                    row = new RowStruct();
                    rows.Add(row);
                }
                row.AddComponent(ci);
                maxrowwidth = Math.Max(row.Width, maxrowwidth);
            }
            double desiredWidth = maxWidth;

            // now, spread the components of each row over the full width;
            // the last row stays left-aligned
            var mapping = new TMapping();
            double y = 0;
            // add the row spacings in
            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++) {
                row = rows[rowIndex];
                bool lastRow = (rowIndex == rows.Count - 1);
                // With a limit of 100, a non-last row of widths 30, 20 and 10 leaves 40, split
                // into gaps of 20. So x is 0, 50 and 90, and the last component ends at 100. A row
                // with one component, and the last row, get no extra spacing.
                double remainingSpace = Math.Max(desiredWidth - row.Width, 0);
                double rowspacing = 0;
                if (!lastRow) {
                    if (row.ComponentCount > 1)
                        rowspacing = remainingSpace / (row.ComponentCount - 1);
                }
                double x = 0;
                foreach (IComponentInfo ci in row.Components) {
                    var mappedSymbol = new MappedComponentInfo(x, y, ci);
                    mapping.AddMappedComponent(mappedSymbol);
                    x += (rowspacing + ci.Width);
                }
                // Components are top-aligned within their row; the next row starts below the row's
                // tallest component.
                y += row.MaxHeight;
            }
            // Empty input yields an empty mapping with zero width and height.
            return mapping;
        }

        private class RowStruct {
            private double mWidth;
            private double mMaxHeight;
            private List<IComponentInfo> mComponents;
            public double Width {
                get {
                    return mWidth;
                }
            }
            public double MaxHeight {
                get {
                    return mMaxHeight;
                }
            }
            public RowStruct() {
                mMaxHeight = 0;
                mWidth = 0;
                mComponents = new List<IComponentInfo>();
            }
            /// <summary>
            /// Width is the plain sum of component widths with no gaps, which is the value the
            /// row-break test compares to the limit.
            /// </summary>
            public void AddComponent(IComponentInfo compInfo) {
                mComponents.Add(compInfo);
                mMaxHeight = Math.Max(mMaxHeight, compInfo.Height);
                mWidth += compInfo.Width;
            }
            public int ComponentCount {
                get {
                    return mComponents.Count;
                }
            }
            public IEnumerable<IComponentInfo> Components {
                get {
                    return mComponents;
                }
            }
        }
    }
}
