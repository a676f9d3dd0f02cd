/*
 * Pairs a component's size information with a position, giving the top-left corner through X/Y or
 * Left/Top and the far edges through Right/Bottom.
 */
namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper {
    public class MappedComponentInfo:IMappedComponentInfo {
        private double mX, mY;
        /// <summary>
        /// Width and Height are read from this object on every call, so they follow any change in
        /// it.
        /// </summary>
        private readonly IComponentInfo mComponentInfo;
        public double X {
            get {
                return mX;
            }
            set {
                mX = value;
            }
        }
        public double Y {
            get {
                return mY;
            }
            set {
                mY = value;
            }
        }
        public void SetXY(double x, double y) {
            mX = x;
            mY = y;
        }
        public IComponentInfo ComponentInfo {
            get {
                return mComponentInfo;
            }
        }
        public double Width {
            get {
                return mComponentInfo.Width;
            }
        }
        public double Height {
            get {
                return mComponentInfo.Height;
            }
        }
        public double Left {
            get {
                return mX;
            }
            set {
                mX = value;
            }
        }
        /// <summary>
        /// Right and Bottom are derived from the current position plus the component's size.
        /// Setting them moves the component and keeps its size, so with a width of 20, setting
        /// Right to 50 makes X 30.
        /// </summary>
        public double Right {
            get {
                return mX + mComponentInfo.Width;
            }
            set {
                mX = value - mComponentInfo.Width;
            }
        }
        public double Top {
            get {
                return mY;
            }
            set {
                mY = value;
            }
        }
        public double Bottom {
            get {
                return mY + mComponentInfo.Height;
            }
            set {
                mY = value - mComponentInfo.Height;
            }
        }
        /// <summary>
        /// Places the component at the origin.
        /// </summary>
        public MappedComponentInfo(IComponentInfo componentInfo):this(0.0, 0.0, componentInfo) {
        }
        public MappedComponentInfo(double x, double y, IComponentInfo componentInfo) {
            mX = x;
            mY = y;
            mComponentInfo = componentInfo;
        }
    }
}
