using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer {
    /// <summary>
    /// An (univariate) implementation of a strong unimodal minimizer 
    /// attempting to find the least valued minima using golden section 
    /// search technique.
    /// 
    /// Basic Steps
    /// 1. Check that the interval provided is indeed a bracket.
    /// 2. Choose a new point g from [a,b]. Divides into three sub-intervals 
    /// [a,g], g, and[g,b].  g is prefrably chosen to be in [a,b] in order
    /// to preserve the strong unimodal property.
    /// 3. Discard either [a,g] or [g,b], depending on whether the function
    /// can be determined to take on a lower-valued minima in this sub-interval.
    /// 
    /// This algorithm has complexity O(log_phi n) = 2.07808692n, for large n,
    /// where phi is the golden ratio, whereas the naive approach 
    /// has complexity O(n).  This algorithm is clearly much faster than the 
    /// naive approach.
    /// </summary>
    /// <remarks>
    /// One problem with the golden section method is 
    /// low-order convergence.  The recurrence relation of interval sizes is
    ///     I_(k+1) = phi * I_k,
    /// where phi is the golden ratio.
    /// </remarks>
    public sealed class GoldenSectionMinimizer : UnivariateBracketedMinimizer  {

        #region private members
        /*
         * GOLDEN_RATIO constant utilized by this Minimizer.
         */
        private const double GOLDEN_RATIO = 0.381966;
        #endregion

        #region public access methods
        /// <summary>
        /// Initializes a new instance of the <see cref="GoldenSectionMinimizer"/> class.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <param name="x_minimum">The x_minimum.</param>
        /// <param name="x_lower">The x_lower.</param>
        /// <param name="x_upper">The x_upper.</param>
        /// <param name="tol_abs">The tol_abs.</param>
        /// <param name="tol_rel">The tol_rel.</param>
        /// <param name="max_iterations">The max_iterations.</param>
        public GoldenSectionMinimizer(System.Func<double, double> func, double x_minimum, double x_lower, double x_upper, double tol_abs, double tol_rel, int max_iterations) : base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations) {
        }
        #endregion

        #region protected member methods
        /// <summary>
        /// Performs one step of an iteration for finding the minimum of function on the
        /// interval [x_upper, x_lower].
        /// </summary>
        /// <returns>True if guaranteed convergence; False otherwise.</returns>
        protected override bool Iterate() {
            bool isConverged = true;

            double x = x_minimum;
            double a = x_lower;
            double b = x_upper;
            double f = f_minimum;

            // lengths of the subintervals under consideration
            double ef = x - a;
            double fg = b - x;

            // choose a trial point inside [a,b]
            double u = x + GOLDEN_RATIO * (fg > ef ? fg : -ef);
            double f_u = CountedFunctionEvaluation(u);

            // On improvement only the best point moves and the bracket is kept; it is narrowed
            // only by trial points that are worse.
            if (f_u < f) {
                x_minimum = u;
                f_minimum = f_u;
                
                return isConverged;
            }

            if (u < x && f_u > f) {
                x_lower = u;
                f_lower = f_u;
                
                return isConverged;
            }

            if (u > x && f_u > f) {
                x_upper = u;
                f_upper = f_u;
                
                return isConverged;
            }

            // An exact tie with f changes nothing and returns false; the caller ignores this.
            return !isConverged;
        }
        #endregion
    }
}
