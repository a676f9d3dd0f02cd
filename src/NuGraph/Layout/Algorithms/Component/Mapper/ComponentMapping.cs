/*
 * Collects placed components and tracks the bounding size of the layout they form, measured from
 * the origin. Each added component can only grow Width and Height, out to its far right and bottom
 * edges. Area and AspectRatio are derived from those two on every read.
 */
using System.Collections.Generic;


namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper {
    public class ComponentMapping : IComponentMapping {
        private double mWidth;
        private double mHeight;
        private List<IMappedComponentInfo> mMappedComponents;
        public List<IMappedComponentInfo> MappedComponents {
            get {
                return mMappedComponents;
            }
        }
        public double Width {
            get {
                return mWidth;
            }
        }
        public double Height {
            get {
                return mHeight;
            }
        }
        public double Area {
            get {
                return mWidth * mHeight;
            }
        }
        public double AspectRatio {
            get {
                // With no components both sizes are 0, so the ratio is NaN; a zero height with a
                // nonzero width gives infinity.
                return mWidth / mHeight;
            }
        }
        public ComponentMapping() {
            mMappedComponents = new List<IMappedComponentInfo>();
            mWidth = 0;
            mHeight = 0;
        }
        /// <summary>
        /// Width and Height start at 0, so components at negative coordinates never shrink or shift
        /// the extent. A component at (10, 5) sized 20 by 30 gives a Width of 30 and a Height of
        /// 35.
        /// </summary>
        public void AddMappedComponent(IMappedComponentInfo mappedComponent) {
            mMappedComponents.Add(mappedComponent);
            IComponentInfo crd = mappedComponent.ComponentInfo;
            var maxY = mappedComponent.Y + crd.Height;
            var maxX = mappedComponent.X + crd.Width;
            if (mHeight < maxY)
                mHeight = maxY;
            if (mWidth < maxX)
                mWidth = maxX;
        }
    }
}
