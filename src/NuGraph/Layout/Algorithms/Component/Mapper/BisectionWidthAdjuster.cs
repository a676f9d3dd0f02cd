/*
 * Searches a width interval for the width whose component mapping has an aspect ratio closest to a
 * desired one, by bisection on the signed aspect-ratio error. The supplied function builds a
 * mapping for a given width. Compute calls it at both ends and, only when the two errors have
 * opposite signs, keeps halving the interval. The best mapping seen and its error are kept in
 * fields, and the properties expose them and the mapping count after Compute has run.
 */
using System;

using function = System.Func<double, i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper.IComponentMapping>;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper {
    public class BisectionWidthAdjuster<TMapping> where TMapping:class,IComponentMapping,new() {
        private readonly Func<double, TMapping> mGetMappingFunc;
        private readonly double mDesiredAspectRatio;
        private readonly double mLowerWidth;
        private readonly double mUpperWidth;
        private readonly double mWidthTolerance;
        private readonly double mErrorTolerance;
        private readonly int mMaxMappings;
        /// <summary>
        /// Counts calls to the mapping function during Compute; stays 0 until Compute runs.
        /// </summary>
        private int mMappingCount;
        private TMapping mBestMapping;
        /// <summary>
        /// Signed error of BestMapping. Comparisons use its absolute value, and double.MaxValue
        /// before Compute means nothing has been mapped yet.
        /// </summary>
        private double mBestError;
        public double DesiredAspectRatio {
            get {
                return mDesiredAspectRatio;
            }
        }
        public int MappingCount {
            get {
                return mMappingCount;
            }
        }
        public TMapping BestMapping {
            get {
                return mBestMapping;
            }
        }
        public double BestError {
            get {
                return mBestError;
            }
        }
        public BisectionWidthAdjuster(Func<double, TMapping> getMappingFunc, double desiredAspectRatio, double lowerWidth, double upperWidth, double widthTolerance, double errorTolerance, int maxMappings) {
            mGetMappingFunc = getMappingFunc;
            mDesiredAspectRatio = desiredAspectRatio;
            mLowerWidth = lowerWidth;
            mUpperWidth = upperWidth;
            mWidthTolerance = widthTolerance;
            mErrorTolerance = errorTolerance;
            mMaxMappings = maxMappings;
            mMappingCount = 0;
            mBestMapping = default(TMapping);
            mBestError = double.MaxValue;
        }

        public TMapping Compute() {
            double xs = mLowerWidth;
            TMapping msa = mGetMappingFunc(xs);
            double fs = MapperUtilities.GetAspectRatioError(msa.AspectRatio, DesiredAspectRatio);
            int fsSign = Math.Sign(fs);
            mMappingCount = 1;
            double xl = mUpperWidth;
            TMapping msb = mGetMappingFunc(xl);
            double fl = MapperUtilities.GetAspectRatioError(msb.AspectRatio, DesiredAspectRatio);
            int flSign = Math.Sign(fl);
            mMappingCount = 2;
            // init best mapping
            mBestMapping = msa;
            mBestError = fs;
            // On a tie the lower-width mapping is kept.
            if (Math.Abs(fl) < Math.Abs(fs)) {
                mBestMapping = msb;
                mBestError = fl;
            }
            // interval midpoint method
            if (fsSign * flSign < 0) {
                // The counter starts at 2, so the loop adds at most mMaxMappings - 2 midpoints;
                // with mMaxMappings 5 it runs for counts 2, 3 and 4. Equal signs at both ends,
                // including a zero error, skip the loop and return the better endpoint.
                while (mMappingCount < mMaxMappings) {
                    mMappingCount++;
                    double xc = (xs + xl) / 2;
                    TMapping msc = mGetMappingFunc(xc);
                    double fc = MapperUtilities.GetAspectRatioError(msc.AspectRatio, DesiredAspectRatio);
                    int fcSign = Math.Sign(fc);
                    if (Math.Abs(fc) < Math.Abs(mBestError)) {
                        mBestMapping = msc;
                        mBestError = fc;
                        // The error tolerance is checked only when the midpoint improves on the
                        // best error.
                        if (Math.Abs(mBestError) < mErrorTolerance) {
                            break;
                        }
                    }
                    // The midpoint replaces whichever end has the same error sign, so the two ends
                    // keep opposite signs. For widths 100 and 500, a midpoint of 300 whose sign
                    // matches the lower end moves the lower end to 300.
                    if (fcSign == fsSign) {
                        xs = xc;
                        fs = fc;
                        fsSign = fcSign;
                        msa = msc;
                    }
                    else {
                        // The upper end takes the width the mapping actually reports, which need
                        // not equal xc.
                        xl = msc.Width;
                        fl = fc;
                        flSign = fcSign;
                        msb = msc;
                    }
                    // Stops once the interval is narrower than the width tolerance, even if the
                    // error tolerance was not met.
                    if (xl - xs < mWidthTolerance) {
                        break;
                    }
                }
            }
            return mBestMapping;
        }
    }
}
