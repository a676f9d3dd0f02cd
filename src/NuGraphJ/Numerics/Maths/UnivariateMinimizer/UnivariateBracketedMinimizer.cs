using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer {
    /// <summary>
    /// A UnivariateBracketedMinimizer is a general-purpose abstract algorithm
    /// designed to generalize the process of computing the lowest minimum value
    /// of a given single-variable function on the interval 
    /// [<see cref="x_lower"/>,<see cref="x_upper"/>] where <see cref="x_minimum"/>
    /// is in the interval (<see cref="x_lower"/>, <see cref="x_upper"/>).
    /// </summary>
    /// <remarks>
    /// UnivariateBracketedMinimizer contains methods to reduce the interval within
    /// the <see cref="UnivariateMinimizer.max_iterations"/> has been exceeded.  The
    /// minima is found when 
    ///   abs(interval) = abs (x_upper - x_lower) < tol_abs + tol_rel * x_bar,
    ///      where x_bar = min(abs(x_lower), abs(x_upper)) for (x_lower and x_upper
    ///      of same sign, 0.0 otherwise.
    /// 
    /// If x_lower > x_upper, then an <see cref="ArgumentOutOfRangeException"/> is
    /// thrown.  If x_minimum does not lie inside the searching interval, then this
    /// exception is also invoked.  If the endpoints do not enclose a minimum, then
    /// this exception is thrown as well.
    /// </remarks>
    public abstract class UnivariateBracketedMinimizer : UnivariateMinimizer {

        #region private members
        /// <summary>
        /// Local representation of instance variable x_lower.
        /// </summary>
        private double m_x_lower;

        /// <summary>
        /// Local representation of instance variable x_upper.
        /// </summary>
        private double m_x_upper;

        /// <summary>
        /// Local representation of instance variable f_lower.
        /// </summary>
        private double m_f_lower;

        /// <summary>
        /// Local representation of instance variable f_upper.
        /// </summary>
        private double m_f_upper;
        #endregion

        #region protected members
        /// <summary>
        /// Performs the each step of the least-valued minima, as defined
        /// by the parameter instantiated by the constructor.
        /// </summary>
        /// <returns>True if guaranteed convergence; False otherwise.</returns>
        protected abstract bool Iterate();

        /// <summary>
        /// Local x_lower (Read-Write variable).
        /// </summary>
        public double x_lower {
            get {
                return m_x_lower;
            }

            protected set {
                m_x_lower = value;
            }
        }
        
        /// <summary>
        /// Local x_upper (Read-Write variable).
        /// </summary>
        public double x_upper {
            get {
                return m_x_upper;
            }

            protected set {
                m_x_upper = value;
            }
        }
        
        /// <summary>
        /// Local f_lower (Read-Write variable).
        /// </summary>
        public double f_lower {
            get {
                return m_f_lower;
            }

            protected set {
                m_f_lower = value;
            }
        }

        /// <summary>
        /// Local f_upper (Read-Write variable).
        /// </summary>
        public double f_upper {
            get {
                return m_f_upper;
            }

            protected set {
                m_f_upper = value;
            }
        }
        #endregion

        #region protected access methods
        /// <summary>
        /// Initializes a new instance of the <see cref="UnivariateBracketedMinimizer"/> class.
        /// </summary>
        /// <param name="func">A function definition.</param>
        /// <param name="x_minimum">An initial guess for a minimum x value.</param>
        /// <param name="x_lower">The starting grid point.</param>
        /// <param name="x_upper">The ending grid point.</param>
        /// <param name="tol_abs">The abs tolerance.</param>
        /// <param name="tol_rel">The rel tolerance.</param>
        /// <param name="max_iterations">The number of max iterations to execute before breaking.</param>
        public UnivariateBracketedMinimizer(System.Func<double, double> func, double x_minimum, double x_lower, double x_upper, double tol_abs, double tol_rel, int max_iterations) : base(func, x_minimum, tol_abs, tol_rel, max_iterations) {
            if (x_lower > x_upper) {
                throw new ArgumentOutOfRangeException("invalid interval (lower > upper)");
            }

            // The guess must lie strictly inside the interval, so both bounds are exclusive.
            if (x_minimum >= x_upper || x_minimum <= x_lower) {
                throw new System.ArgumentOutOfRangeException("x_minimum must lie inside interval (lower < x < upper)");
            }

            this.x_lower = x_lower;
            this.x_upper = x_upper;

            // With the guess, these bring the count to three evaluations before any iteration.
            f_lower = CountedFunctionEvaluation(x_lower);
            f_upper = CountedFunctionEvaluation(x_upper);

            // The guess must be strictly lower than both endpoints; a tie counts as not enclosing
            // a minimum and throws.
            if (f_minimum >= f_lower || f_minimum >= f_upper) {
                throw new ArgumentOutOfRangeException("endpoints do not enclose a minimum");
            }
        }
        #endregion

        #region public member methods
        /// <summary>
        /// Finds the minima for the particular derived algorithm of this abstract base class.
        /// </summary>
        /// <returns>True if minima was found and the conditiosn were met.</returns>
        public override bool FindMinimum() {
            bool isMinimaFound = false;
            // Iteration count restarts on every call, but the bracket and evaluation count carry
            // over from any earlier call.
            iteration_count = 0;

            while (!isMinimaFound && (iteration_count < max_iterations)) {
                ++iteration_count;
                // The return value of Iterate is ignored; only the width of the bracket decides
                // convergence.
                Iterate();

                if (x_lower > x_upper) {
                    throw new ArgumentOutOfRangeException("lower bound larger than upper bound");
                }

                /****
                  * Test consistency of interval.
                  * 
                  * The test can be determined by:
                  *     abs(x_upper - x_lower) <= |x_minimum|tol_rel + tol_abs,
                  * 
                  * where x_minimum is the minimum on [x_lower, x_upper] and tol_rel and
                  * tol_abs are constants used to test for convergence.  
                  *     x = x_bar if and only if x_upper - x_lower <= tol_abs + tol_rel * x_bar,
                  * that is x_lower <= x_bar <= x_upper.
                  ****/

                double x_bar = 0;

                // x_bar is zero when the bracket contains or touches zero, which leaves only the
                // absolute tolerance; for example, [2, 3] with tol_rel 0.1 gives tol = tol_abs +
                // 0.2.
                if ((x_lower > 0 && x_upper > 0) || (x_lower < 0 && x_upper < 0)) {
                    x_bar = Math.Min(Math.Abs(x_lower), Math.Abs(x_upper));
                }

                double tol = tol_abs + tol_rel * x_bar;
                // The comparison is strict, so a bracket exactly as wide as tol counts as not
                // converged.
                isMinimaFound = Math.Abs(x_upper - x_lower) < tol;
            }

            return isMinimaFound;
        }
        #endregion
    }
}
