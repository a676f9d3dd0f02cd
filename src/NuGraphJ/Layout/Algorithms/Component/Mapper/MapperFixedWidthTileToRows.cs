/*
 * Lays components out in rows no wider than a given width, in the order given, and returns a
 * mapping created by the factory. A new row starts when the next component would push the current
 * row past the limit. The limit is first raised to the widest component, so every component fits
 * in a row on its own. Rows are stacked by the height of their tallest component, and every row
 * except the last is spread to the full width.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class MapperFixedWidthTileToRows<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping {
		double mMaximumWidth;
		public double MaximumWidth { get { return mMaximumWidth; } }

		IComponentMappingFactory<TMapping> mMappingFactory;

		public MapperFixedWidthTileToRows(double maximumWidth, IComponentMappingFactory<TMapping> mappingFactory) {
			mMaximumWidth = maximumWidth;
			mMappingFactory = mappingFactory;
		}

		/// <summary>
		/// compInfos is enumerated twice, so it must yield the same items both times.
		/// </summary>
		public TMapping Mapping(IEnumerable<IComponentInfo> compInfos) {
			double maximumWidth = MaximumWidth;

			foreach (IComponentInfo compInfo in compInfos) {
				maximumWidth = Math.Max(maximumWidth, compInfo.Width);
			}

			List<RowStruct> rows = new List<RowStruct>();
			RowStruct row = null;

			foreach (IComponentInfo compInfo in compInfos) {
				// A component that brings the row exactly to the limit stays in that row.
				if (row == null || row.Width + compInfo.Width > maximumWidth) {
					row = new RowStruct();
					rows.Add(row);
				}

				row.AddComponent(compInfo);
			}

			TMapping mapping = mMappingFactory.CreateMapping();

			double y = 0;

			double x;
			double increment;

			IMappedComponentInfo mappedComponent;

			for (int i = 0; i < rows.Count; i++) {
				row = rows[i];

				bool isLastRow = i == rows.Count - 1;

				double extraWidth = Math.Max(maximumWidth - row.Width, 0);
				increment = 0;

				// Extra width becomes equal gaps between components: widths 20, 30 and 20 under a
				// limit of 100 leave 30, so gaps of 15 place them at 0, 35 and 80, and the last
				// one ends at 100. Single-component rows and the last row stay packed from the
				// left.
				if (!isLastRow && row.ComponentCount > 1) {
					increment = extraWidth / (row.ComponentCount - 1);
				}

				x = 0;
				foreach (IComponentInfo compInfo in row.Components) {
					mappedComponent = new MappedComponentInfo(x, y, compInfo);
					mapping.AddMappedComponent(mappedComponent);

					x += increment + compInfo.Width;
				}

				y += row.MaxHeight;
			}

			return mapping;
		}

		class RowStruct {
			double mWidth;
			public double Width { get { return mWidth; } }

			double mMaxHeight;
			public double MaxHeight { get { return mMaxHeight; } }

			List<IComponentInfo> mComponents;

			public RowStruct() {
				mMaxHeight = 0;
				mWidth = 0;

				mComponents = new List<IComponentInfo>();
			}

			public void AddComponent(IComponentInfo compInfo) {
				mComponents.Add(compInfo);

				mMaxHeight = Math.Max(mMaxHeight, compInfo.Height);
				mWidth += compInfo.Width;
			}

			public int ComponentCount { get { return mComponents.Count; } }

			public IEnumerable<IComponentInfo> Components { get { return mComponents; } }
		}
	}
}
