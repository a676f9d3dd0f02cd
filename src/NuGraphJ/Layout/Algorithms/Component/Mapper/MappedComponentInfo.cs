/*
 * Places one component at a position, with X and Y as its top-left corner. Its size is always read
 * from the wrapped component info, so Width, Height, Right and Bottom follow that info.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class MappedComponentInfo : IMappedComponentInfo {
		double mX;
		public double X {
			get { return mX; }
			set { mX = value; }
		}

		double mY;
		public double Y {
			get { return mY; }
			set { mY = value; }
		}
		public void SetXY(double x, double y) {
			mX = x;
			mY = y;
		}

		readonly IComponentInfo mComponentInfo;
		public IComponentInfo ComponentInfo { get { return mComponentInfo; } }

		public double Width { get { return mComponentInfo.Width; } }
		public double Height { get { return mComponentInfo.Height; } }
		
		public double Left {
			get { return mX; }
			set { mX = value; }
		}
		/// <summary>
		/// Setting Right or Bottom moves the component and keeps its size: with width 10, setting
		/// Right to 30 makes X 20.
		/// </summary>
		public double Right {
			get { return mX + mComponentInfo.Width;}
			set { mX = value - mComponentInfo.Width; }
		}

		public double Top {
			get { return mY; }
			set { mY = value; }
		}
		public double Bottom {
			get { return mY + mComponentInfo.Height; }
			set { mY = value - mComponentInfo.Height; }
		}

		public MappedComponentInfo(IComponentInfo componentInfo) : this(0, 0, componentInfo) { }
		public MappedComponentInfo(double x, double y, IComponentInfo componentInfo) {
			mX = x;
			mY = y;
			mComponentInfo = componentInfo;
		}
	}
}
