/*
 * Finds the layout width whose mapping best matches the desired aspect ratio, using Brent's
 * root-finding method on the aspect ratio error as a function of width. Compute evaluates both
 * starting widths and passes them to zbrent only if their errors have opposite signs. Every
 * evaluation goes through brent_func, which counts mappings and keeps the mapping with the
 * smallest absolute error. The result is therefore BestMapping, not the width that zbrent returns.
 * Without a bracket, the better of the two end mappings is returned.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.Component.Mapper {
	public class BrentWidthAdjuster<TMapping> where TMapping : class, IComponentMapping {
		readonly FixedWidthMapping<TMapping> mGetMappingFunc;
		readonly double mDesiredAspectRatio;
		readonly double mLowerWidth;
		readonly double mUpperWidth;
		readonly double mWidthTolerance;
		readonly double mErrorTolerance;
		readonly int mMaxMappings;

		int mMappingCount;
		TMapping mBestMapping;
		double mBestError;

		public double DesiredAspectRatio { get { return mDesiredAspectRatio; } }

		public int MappingCount { get { return mMappingCount; } }
		public TMapping BestMapping { get { return mBestMapping; } }
		public double BestError { get { return mBestError; } }

		public BrentWidthAdjuster(FixedWidthMapping<TMapping> getMappingFunc, double desiredAspectRatio,
			double lowerWidth, double upperWidth, double widthTolerance, double errorTolerance, int maxMappings) {

			mGetMappingFunc = getMappingFunc;
			mDesiredAspectRatio = desiredAspectRatio;
			mLowerWidth = lowerWidth;
			mUpperWidth = upperWidth;

			mWidthTolerance = widthTolerance;
			mErrorTolerance = errorTolerance;

			mMaxMappings = maxMappings;

			mMappingCount = 0;
			mBestMapping = default(TMapping);
			mBestError = Double.MaxValue;
		}

		public TMapping Compute() {
			double ax = mLowerWidth;
			double fa = brent_func(ax);
			int sa = Math.Sign(fa);
			
			double bx = mUpperWidth;
			double fb = brent_func(bx);
			int sb = Math.Sign(fb);

			Func<double, double> brentFunc = (width) => brent_func(width);

			if (sa * sb < 0) { // root is bracketed
				// Two mappings have already been built for the ends, and zbrent builds one mapping
				// per iteration, so this limit keeps the total at mMaxMappings.
				zbrent(brentFunc, ax, fa, bx, fb, mWidthTolerance, mErrorTolerance, mMaxMappings - 2);
			}

			return mBestMapping;
		}

		/// <summary>
		/// This runs for every trial width and records the best mapping as a side effect, so the
		/// best result seen survives wherever zbrent stops.
		/// </summary>
		private double brent_func(double width) {
			mMappingCount++;

			TMapping mapping = mGetMappingFunc(width);
			double error = MapperUtilities.GetAspectRatioError(mapping.AspectRatio, DesiredAspectRatio);

			if (Math.Abs(error) < Math.Abs(mBestError)) {
				mBestMapping = mapping;
				mBestError = error;
			}

			return error;
		}

		private double zbrent(Func<double, double> func, double x1, double f1, double x2, double f2, double xtol, double ftol, int itmax) {
			// Find root of a function, given lower and upper bounds
			// 
			// Based on Brent's method described in "Algorithms for Minimization Without
			// Derivatives", Prentice-Hall 1973
			//
			// xtol - the desired accuracy (convergence tolerance on x)
			// ftol - the convergence tolerance on f(x)
			// itmax - maximum iterations to do
		
			double macheps = Double.Epsilon;

			// Initialize variable values. x2 is the last value searched
			// (or the best guess in case of having bracketed a root)
			double bx = x1;
			// From here on cx holds the latest estimate, bx the previous one, and dx the
			// contrapoint whose error has the opposite sign to cx's.
			double fb = f1;
			double cx = x2;
			double fc = f2;
			double dx = x2;
			double fd = 0.0;
			double step = 0.0, prevStep = 0.0, xm = 0.0;
			double p = 0.0, q = 0.0, r = 0.0, s = 0.0, tol1 = 0.0;

			// Setting d equal to c makes the first iteration reset d to b. Because f1 and f2 have
			// opposite signs, fc and fd share a sign, so d becomes x1 and the first step is x2 -
			// x1.
			fd = fc;
			
			// Main loop
			for (int i = 0; i < itmax; i++) {
				if ((fc > 0.0 && fd > 0.0) || (fc < 0.0 && fd < 0.0)) {
					// Rename for clarity
					dx = bx;
					fd = fb;
					prevStep = step = cx - bx;
				}
				// This keeps cx as the point with the smaller absolute error; after the swap, bx
				// and dx both hold the old cx.
				if (Math.Abs(fd) < Math.Abs(fc)) {
					// Swap data for better guessing
					bx = cx;
					cx = dx;
					dx = bx;
					fb = fc;
					fc = fd;
					fd = fb;
				}
				
				// Convergence check
				tol1 = 2.0 * macheps * Math.Abs(cx) + 0.5 * xtol;
				// xm is half the bracket, pointing from cx toward dx, and also serves as the
				// bisection step.
				xm = 0.5 * (dx - cx);
				if (Math.Abs(xm) <= tol1 || Math.Abs(fc) <= ftol) {
					return cx;
				}
                
				// Interpolation is tried only when the step before was not tiny and the last
				// estimate reduced the error.
				if (Math.Abs(prevStep) >= tol1 && Math.Abs(fb) > Math.Abs(fc)) {
					///////////////////////////////
					// Inverse quadratic interpolation possible
					///////////////////////////////

					s = fc / fb;
					if (bx == dx) {
						// Linear interpolation
						p = 2.0 * xm * s;
						q = 1.0 - s;

					} else {
						// Attempt inverse quadratic interpolation for parabola with three x-values
						q = fb / fd;
						r = fc / fd;
						p = s * (2.0 * xm * q * (q - r) - (cx - bx) * (r - 1.0));
						q = (q - 1.0) * (r - 1.0) * (s - 1.0);
					}
					// Switch signs of fractions
					if (p > 0) q = -q;
					p = Math.Abs(p);

					double tmin1 = 3.0 * xm * q - Math.Abs(tol1 * q);
					double tmin2 = Math.Abs(prevStep * q);
					// The interpolated step is accepted only if it stays well inside the bracket
					// and is under half the step before last; otherwise the method falls back to
					// bisection.
					if (2 * p < (tmin1 < tmin2 ? tmin1 : tmin2)) {
						prevStep = step;
						step = p / q;

					} else {
						step = xm;
						prevStep = step;
					}
				} else {
					// Else the interpolation was too bad, the step becomes xm just like if bisection was done
					step = xm;
					prevStep = step;
				}
				
				bx = cx;
				fb = fc;
				
				// Take in count the convergence tolerance when finding new x
				if (Math.Abs(step) > tol1) cx += step;
				else cx += CopySign(tol1, xm);
				
				fc = func(cx); // new function value at x' for next iteration
			}
			return 0.0;
		}

		/// <summary>
		/// Returns the magnitude of x with the sign of y, treating a zero y as positive.
		/// </summary>
		private double CopySign(double x, double y) {
			return y >= 0 ? Math.Abs(x) : -Math.Abs(x);
		}
	}
}
