/*
 * Holds the components placed in one layout and the size of the box that contains them. Width and
 * height start at zero and grow to the farthest right and bottom edge of each added component, so
 * the box always reaches from the origin. With no components both stay zero, which makes
 * AspectRatio NaN.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class ComponentMapping : IComponentMapping {
		List<IMappedComponentInfo> mMappedComponents;

		public List<IMappedComponentInfo> MappedComponents { get { return mMappedComponents; } }

		double mWidth;
		public double Width { get { return mWidth; } }

		double mHeight;
		public double Height { get { return mHeight; } }

		public double Area { get { return mWidth * mHeight; } }

		public double AspectRatio { get { return mWidth / mHeight; } }

		public ComponentMapping() {
			mMappedComponents = new List<IMappedComponentInfo>();

			mWidth = 0;
			mHeight = 0;
		}

		public void AddMappedComponent(IMappedComponentInfo mappedComponent) {
			mMappedComponents.Add(mappedComponent);

			IComponentInfo compInfo = mappedComponent.ComponentInfo;

			double bottom = mappedComponent.Y + compInfo.Height;
			double right = mappedComponent.X + compInfo.Width;

			if (mHeight < bottom) {
				mHeight = bottom;
			}

			if (mWidth < right) {
				mWidth = right;
			}
		}
	}
}
