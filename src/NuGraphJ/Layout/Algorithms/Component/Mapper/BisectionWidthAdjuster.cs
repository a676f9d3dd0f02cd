/*
 * Searches, by halving an interval of widths, for the layout width whose mapping has an aspect
 * ratio error closest to zero. The caller's delegate builds a mapping for each trial width. Each
 * mapping's error against the desired ratio is compared with the best so far, which BestMapping,
 * BestError and MappingCount expose after Compute returns. The search runs only when the errors at
 * the two starting widths have opposite signs; otherwise the better of the two end mappings is
 * returned.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class BisectionWidthAdjuster<TMapping> where TMapping : class, IComponentMapping {
		readonly FixedWidthMapping<TMapping> mGetMappingFunc;
		readonly double mDesiredAspectRatio;
		readonly double mLowerWidth;
		readonly double mUpperWidth;
		readonly double mWidthTolerance;
		readonly double mErrorTolerance;
		readonly int mMaxMappings;

		/// <summary>
		/// Counts the mappings Compute has built, including both starting widths.
		/// </summary>
		int mMappingCount;
		TMapping mBestMapping;
		double mBestError;

		public double DesiredAspectRatio { get { return mDesiredAspectRatio; } }

		public int MappingCount { get { return mMappingCount; } }
		public TMapping BestMapping { get { return mBestMapping; } }
		public double BestError { get { return mBestError; } }

		public BisectionWidthAdjuster(FixedWidthMapping<TMapping> getMappingFunc, double desiredAspectRatio,
			double lowerWidth, double upperWidth, double widthTolerance, double errorTolerance, int maxMappings) {

			mGetMappingFunc = getMappingFunc;
			mDesiredAspectRatio = desiredAspectRatio;
			mLowerWidth = lowerWidth;
			mUpperWidth = upperWidth;

			mWidthTolerance = widthTolerance;
			mErrorTolerance = errorTolerance;

			mMaxMappings = maxMappings;

			mMappingCount = 0;
			mBestMapping = null;
			mBestError = Double.MaxValue;
		}

		public TMapping Compute() {
			double width1 = mLowerWidth;
			TMapping mapping1 = mGetMappingFunc(width1);
			double error1 = MapperUtilities.GetAspectRatioError(mapping1.AspectRatio, DesiredAspectRatio);
			int sign1 = Math.Sign(error1);

			mMappingCount = 1;

			double width2 = mUpperWidth;
			TMapping mapping2 = mGetMappingFunc(width2);
			double error2 = MapperUtilities.GetAspectRatioError(mapping2.AspectRatio, DesiredAspectRatio);
			int sign2 = Math.Sign(error2);

			mMappingCount = 2;

			mBestMapping = mapping1;
			mBestError = error1;

			// On a tie the lower width's mapping is kept.
			if (Math.Abs(error2) < Math.Abs(error1)) {
				mBestMapping = mapping2;
				mBestError = error2;
			}

			// the optimal aspect ratio error lies between two starting widths
			if (sign1 * sign2 < 0) {
				// Two mappings are already spent on the ends, so this allows at most mMaxMappings
				// - 2 midpoint mappings; with 5, midpoints are built while the count is 2, 3 and
				// 4.
				while (mMappingCount < mMaxMappings) {
					mMappingCount++;
					double midWidth = (width1 + width2) / 2.0;
					TMapping midMapping = mGetMappingFunc(midWidth);
					double midError = MapperUtilities.GetAspectRatioError(midMapping.AspectRatio, DesiredAspectRatio);
					int midSign = Math.Sign(midError);

					if (Math.Abs(midError) < Math.Abs(mBestError)) {
						mBestMapping = midMapping;
						mBestError = midError;

						// The error tolerance is checked only when a midpoint beats the best,
						// because otherwise the best error has not changed.
						if (Math.Abs(mBestError) < mErrorTolerance) {
							break;
						}
					}

					// A midpoint whose sign matches the lower end's replaces that end, which keeps
					// opposite signs at the two ends; a midpoint error of exactly zero replaces
					// the upper end.
					if (midSign == sign1) {
						width1 = midWidth;
						error1 = midError;
						sign1 = midSign;
						mapping1 = midMapping;
					}
					else {
						width2 = midMapping.Width;
						error2 = midError;
						sign2 = midSign;
						mapping2 = midMapping;
					}

					// The search stops once the bracket is narrower than the width tolerance, even
					// if the error tolerance was never met.
					if (width2 - width1 < mWidthTolerance) {
						break;
					}
				}
			}

			return mBestMapping;
		}
	}
}
