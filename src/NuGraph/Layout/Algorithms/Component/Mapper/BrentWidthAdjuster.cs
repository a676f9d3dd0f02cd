/*
 * Finds the width whose component mapping best matches a desired aspect ratio by running Brent's
 * root-finding method on the signed aspect-ratio error as a function of width. Every evaluation
 * goes through brent_func, which builds a mapping, counts it and records it when its absolute
 * error is the smallest so far. Compute therefore returns that recorded mapping, not the root
 * zbrent computes. The two endpoint evaluations happen first, and zbrent runs only when their
 * errors have opposite signs, with its iteration budget reduced by those two calls.
 */
using System;

using function = System.Func<double, i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper.IComponentMapping>;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper {
    /// <summary>
    /// http://en.wikipedia.org/wiki/Brent%27s_method
    /// http://www.comp.uwa.edu.au/bsi/nmath/brent.html
    /// </summary>
    public class BrentWidthAdjuster<TMapping> where TMapping:class,IComponentMapping,new() {
        private readonly Func<double, TMapping> mGetMappingFunc;
        private readonly double mDesiredAspectRatio;
        private readonly double mLowerWidth;
        private readonly double mUpperWidth;
        private readonly double mWidthTolerance;
        private readonly double mErrorTolerance;
        private readonly int mMaxMappings;
        private int mMappingCount;
        private TMapping mBestMapping;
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
        public BrentWidthAdjuster(Func<double, TMapping> getMappingFunc, double desiredAspectRatio, double lowerWidth, double upperWidth, double widthTolerance, double errorTolerance, int maxMappings) {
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
            double xa = mLowerWidth;
            double fa = brent_func(xa);
            int faSign = Math.Sign(fa);
            double xb = mUpperWidth;
            double fb = brent_func(xb);
            int fbSign = Math.Sign(fb);
            // Same-sign or zero errors at the ends leave the better endpoint as the result.
            // mMaxMappings - 2 accounts for the two endpoint mappings already made, and zbrent's
            // return value is discarded.
            if (faSign * fbSign < 0) {
                zbrent(brent_func, xa, fa, xb, fb, mWidthTolerance, mErrorTolerance, mMaxMappings-2);
            }
            return mBestMapping;
        }

        /// <summary>
        /// Maps the components at the given width and returns the aspect ratio error,
        /// remembering the mapping with the smallest error so far.
        /// </summary>
        private double brent_func(double width) {
            // Counts every call, so MappingCount includes both endpoint evaluations.
            mMappingCount++;
            var msmap = mGetMappingFunc(width);
            double fc = MapperUtilities.GetAspectRatioError(msmap.AspectRatio, DesiredAspectRatio);
            // On a tie the earlier mapping is kept.
            if(Math.Abs(fc) < Math.Abs(mBestError)) {
                mBestMapping = msmap;
                mBestError = fc;
            }
            return fc;
        }


        /// <summary>
        /// Using Brent's method, find the root of a function func known to lie between x1 and x2.
        /// The root is refined until its accuracy is xtol or the function value is within ftol.
        /// </summary>
        private double zbrent(Func<double,double> func, double x1, double f1, double x2, double f2, double xtol, double ftol, int itmax) {
            // b holds the current best estimate, a the previous estimate, and c the point whose
            // function value has the opposite sign to fb, so the root stays between b and c. d is
            // the latest step and e the step before it.
            double a = x1;
            double fa = f1;
            double b=x2;
            double fb =f2;
            double c = x2;
            double fc = f2;
            double d=0, e=0, xm=0, s=0, p=0, q=0, r=0, tol=0;

            fc = fb;			      /* Find the best guess */

            for (int iter = 0; iter < itmax; iter++) {
              // When fb and fc share a sign the bracket is lost, so c is reset to a and both step
              // sizes to the full interval.
              if ((fb > 0 && fc > 0) || (fb < 0 && fc < 0)) {
                    /* Rename a,b,c, and adjust bounding interval d */
                    c = a;
                    fc = fa;
                    e = d = b - a;
              }

              // Swaps values so that b is the end with the smaller absolute function value and
              // stays the best estimate.
              if (Math.Abs(fc) < Math.Abs(fb)) {
                    a = b;
                    b = c;
                    c = a;
                    fa = fb;
                    fb = fc;
                    fc = fa;
              }

              // tol combines a term proportional to |b| with half of xtol; xm is half the signed
              // distance from b to c.
              tol = 1e-323 * Math.Abs (b) + 0.5 * xtol; /* Convergence check */
              xm = 0.5 * (c - b);

              // Stops when the bracket is within tol or the error is within ftol, returning b
              // without another evaluation.
              if (Math.Abs (xm) <= tol || Math.Abs(fb) <= ftol) {
                    return b;
              }

              // Interpolation is tried only if the step before was not tiny and the last move
              // reduced the absolute function value.
              if (Math.Abs (e) >= tol && Math.Abs (fa) > Math.Abs (fb)) {
                    /* Attempt inverse quadratic interpolation */
                    s = fb / fa;

                    // With only two distinct points (a equal to c), this is a secant step.
                    if (a == c) {
                        p = 2.0 * xm * s;
                        q = 1.0 - s;
                    }
                    else {
                        q = fa / fc;
                        r = fb / fc;
                        p = s * (2.0 * xm * q * (q - r) - (b - a) * (r - 1.0));
                        q = (q - 1.0) * (r - 1.0) * (s - 1.0);
                    }

                    // Adjusts the signs so that p is non-negative and the step p / q points the
                    // proper way.
                    if (p > 0.0) {
                        q = -q;
                    }
                    p = Math.Abs (p);


                    {
                        /* Check whether in bounds */
                        double tmp2 = 3.0 * xm * q - Math.Abs (tol * q);
                        double tmp1 = Math.Abs (e * q);
                        // The interpolated step is accepted only if it stays well inside the
                        // bracket and is smaller than half the step before last. Otherwise it
                        // falls back to bisection, which keeps the interval shrinking.
                        if (2.0 * p < (tmp2<tmp1?tmp2:tmp1)) {
                            /* Accept interpolation */
                            e = d;
                            d = p / q;
                        }
                        else {
                            d = xm;
                            e = d;
                        }
                    }
                }
                else {
                    /* Interpolation failed, use bisection */
                    d = xm;
                    e = d;
                }

                /* Move last root estimate to a */
                a = b;
                fa = fb;

                // A step no larger than tol is replaced by tol in the direction of c, so b always
                // moves.
                if (Math.Abs(d) > tol) b += d;
                else  b += CopySign(tol, xm);

                // Each new estimate costs one mapping through func.
                fb = func(b);
            }



            // Reached when itmax iterations pass without convergence; Compute ignores this value
            // and uses the best mapping recorded by brent_func.
            return (0.0);
        }


        /// <summary>
        /// Returns the magnitude of x with the sign of y; a y of zero counts as positive.
        /// </summary>
        private double CopySign(double x, double y) {
            return (y>=0 ? Math.Abs(x) : -Math.Abs(x));
        }
    }
}
