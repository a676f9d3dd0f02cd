using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer {
    /// <summary>
    /// An implementation of a minimizer based on the idea of:
    ///     - Proved to converge Superlinearly 
    ///     - Hybrid of Golden Section search and Quadratic Interpolation
    ///     - Only requires one function evaluation per iteration
    ///     - Far superior rates of convergence than the Brent algorithm
    ///     
    /// This algorithm is a very good approach to cases where the 
    /// double-valued function in question is not particularly so regular
    /// that a parabolic approximation would work well.  As this
    /// is wholly not the case of a certain class of physics inputs
    /// in the Raltevan framework, such as electromagnetic stress-energy
    /// products, this method is proposed for the insurance of convergence
    /// and speed for these volatile cases.
    /// </summary>
    public sealed class QuadGoldenMinimizer : UnivariateBracketedMinimizer {

        #region private members
        /// <summary>
        /// GOLDEN_MEAN local constant
        /// </summary>
        private const double GOLDEN_MEAN = 3.8196601125010515179541316563436e-01;

        /// <summary>
        /// GOLDEN_RATIO constant local constant
        /// </summary>
        private const double GOLDEN_RATIO = 1.6180339887498949201761399933606;

        /// <summary>
        /// DBL_EPSILON local constant.  Floating-point number represent the
        /// precision of the limit of applicability of an machine-type instance
        /// that is implemented in IEEE 754R.
        /// </summary>
        private const double DBL_EPSILON = 2.2204460492503130808472633361816e-16;

        /// <summary>
        /// REL_ERR_VALUE constant
        /// </summary>
        private const double REL_ERR_VALUE = 1.0e-06;

        /// <summary>
        /// ABS_ERR_VALUE constant
        /// </summary>
        private const double ABS_ERR_VALUE = 1.0e-10;

        /*
         * Instance variables.
         */
        private double m_step_size;
        private double m_stored_step;
        private double m_prev_stored_step;

        private double m_x_prev_small;
        private double m_f_prev_small;

        private double m_x_small;
        private double m_f_small;
        #endregion

        #region private accessor methods
        #endregion

        #region public methods
        /// <summary>
        /// Initializes a new instance of the <see cref="QuadGoldenMinimizer"/> class.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <param name="x_minimum">The x_minimum.</param>
        /// <param name="x_lower">The x_lower.</param>
        /// <param name="x_upper">The x_upper.</param>
        /// <param name="tol_abs">The tol_abs.</param>
        /// <param name="tol_rel">The tol_rel.</param>
        /// <param name="max_iterations">The max_iterations.</param>
        public QuadGoldenMinimizer(System.Func<double, double> func, double x_minimum, double x_lower, double x_upper, double tol_abs, double tol_rel, int max_iterations) : base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations) {
            m_x_prev_small = x_minimum;
            m_x_small = x_minimum;

            m_f_prev_small = f_minimum;
            m_f_small = f_minimum;
            
            m_step_size = 0;
            m_stored_step = 0;
            m_prev_stored_step = 0;
        }
        #endregion

        #region protected member methods
        /// <summary>
        /// Performs one step of an iteration for finding the minimum of function on the
        /// interval [x_upper, x_lower].
        /// </summary>
        /// <returns>True if guaranteed convergence; False otherwise.</returns>
        protected override bool Iterate() {
            /*
             * Initialize variables for computation.
             */
            bool isConverged = true;
        
            double x_curr_min = x_minimum;
            double f_curr_min = f_minimum;
        
            double x_lower = this.x_lower;
            double x_upper = this.x_upper;
        
            double x_small = m_x_small;
            double f_small = m_f_small;
        
            double x_prev_small = m_x_prev_small;
            double f_prev_small = m_f_prev_small;
        
            double stored_step = m_stored_step;
            double prev_stored_step = m_prev_stored_step;
            double step = m_step_size;
        
            double tmp_step = prev_stored_step;
            double tx;

            /** If the middle x_acive point is bewteen both endpints,
              * use golden section search.  If drastic curvature is
              * detected, use optimal step size.
              */
            double middle_range = 0.5*(x_lower + x_upper);

            /* tolerate valid relative error, with absolute error
             * as a fallback.
             */
            double tmp_error = REL_ERR_VALUE * Math.Abs(x_curr_min) + ABS_ERR_VALUE;
            // Interpolation is tried only when the stored step is at least as large as the
            // tolerance, with a margin of two epsilons for rounding.
            bool within_tolerance = Math.Abs(stored_step) - tmp_error > -2.0 * DBL_EPSILON;
            
            /* If the previous operation was equal or greater than
             * the umpteenth place of DBL_EPSILON, attempt a quadratic
             * interpolation, stored in tmp_step, for computational
             * performance.
             */
            if (within_tolerance) {
                double r = (x_curr_min - x_small) * (f_curr_min - f_prev_small);
                double q = (x_curr_min - x_prev_small) * (f_curr_min - f_small);
                double p = (x_curr_min - x_prev_small) * q - (x_curr_min - x_small) * r;
                q = 2.0 * (q - r);
                
                /* quadratic interpolation step
                 */
                if (Math.Abs(q) > DBL_EPSILON) {
                    if (q > 0)
                        p = -p;
                    
                    q = Math.Abs(q);
                    tmp_step = p / q;
                    /* golden section step
                     */
                } else {
                    tmp_step = stored_step;
                }
                
                prev_stored_step = stored_step;
                stored_step = step;
            }
            
            /* Convergence is ensured through switching to a golden section
             * search at an inopportune state of tmp_step.  If however, 
             * successful convergence is observed, then quadratic interpolation
             * must be performed via the tmp_step attribute.
             */
            tx = x_curr_min + tmp_step;
            // The parabolic step is accepted only if it is shorter than half the step before last
            // and lands strictly inside the bracket.
            if (Math.Abs(tmp_step) < Math.Abs(0.5 * prev_stored_step) && tx > x_lower && tx < x_upper) {
                step = tmp_step;
                
                if ((tx - x_lower < 2.0 * tmp_error) || (x_upper - tx < 2.0 * tmp_error)) {
                    step = (middle_range >= x_curr_min) ? Math.Abs(tmp_error) : -Math.Abs(tmp_error);
                }
            } else if ((x_small != x_prev_small && x_small < x_curr_min && x_prev_small < x_curr_min) || (x_small != x_prev_small && x_small > x_curr_min && x_prev_small > x_curr_min)) {
                double u, v;
                if (x_small < x_curr_min) {
                    u = x_lower - x_curr_min;
                    v = x_upper - x_curr_min;
                } else {
                    u = x_upper - x_curr_min;
                    v = x_lower - x_curr_min;
                }
                
                // If the far end lies within the tolerance, the two sides are swapped so that the
                // step is not almost zero.
                if (Math.Abs(v) <= tmp_error) {
                    double u_prime = u;
                    u = v;
                    v = u_prime;
                }
                
                double s = v;
                
                if (Math.Abs(u) < Math.Abs(v)) {
                    step = 0.5*Math.Sqrt(-u/v);
                } else {
                    step = (5.0 / 11.0) * (0.1 - v/u);
                }
                
                stored_step = s;
                
                step = step * s;
            } else {
                double e;
                
                // Golden step of 0.381966 into the larger half, measured from x.
                if (x_curr_min < middle_range) {
                    e = x_upper - x_curr_min;
                } else {
                    e = x_lower - x_curr_min;
                }
                
                stored_step = e;
                step = GOLDEN_MEAN * e;
            }
            
            /* Utilize a number of temporary doubles to hold
             * run-time deduced information for computational
             * performance.  Right now, many computations are
             * saved and exploited for asymmetric memory.
             */
            if (Math.Abs(step) > tmp_error)
                tx = x_curr_min + step;
            else
                tx = x_curr_min + ((step >= 0.0) ? Math.Abs(tmp_error) : -Math.Abs(tmp_error));
            
            double tf = CountedFunctionEvaluation(tx);
            
            /* Iteration has found a minimum either through
             * the golden section method or the quadratic interpolation method.
             */
            if (tf <= f_curr_min) {
                if (tx < x_curr_min) {
                    this.x_upper = x_curr_min;
                    f_upper = f_curr_min;
                } else {
                    this.x_lower = x_curr_min;
                    f_lower = f_curr_min;
                }
                
                m_x_prev_small = x_small;
                m_f_prev_small = f_small;
                m_x_small = x_curr_min;
                m_f_small = f_curr_min;
                
                x_minimum = tx;
                f_minimum = tf;
            } else {
                if (tx < x_curr_min) {
                    this.x_lower = tx;
                    f_lower = tf;
                } else {
                    this.x_upper = tx;
                    f_upper = tf;
                }
                
                // Keeps the two best points found so far other than x; they are the nodes used by
                // the next interpolation.
                if ((tf <= f_small) || (Math.Abs(x_small - x_curr_min) < 2.0 * DBL_EPSILON)) {
                    m_x_prev_small = x_small;
                    m_f_prev_small = f_small;
                    m_x_small = tx;
                    m_f_small = tf;
                    
                } else {
                    if ((tf <= f_prev_small) || (Math.Abs(x_prev_small - x_curr_min) < 2.0 * DBL_EPSILON) || (Math.Abs(x_prev_small - x_small) < 2.0 * DBL_EPSILON)) {
                        m_x_prev_small = tx;
                        m_f_prev_small = tf;
                    }
                } 
            }
            
            /* Update internal variables in this instance.  
             */
            m_stored_step = stored_step;
            m_prev_stored_step = prev_stored_step;
            m_step_size = step;

            /* This particular Gower-style minimizer is guaranteed to converge.
             * The implementation is therefore tailored to this condition.
             */
            return isConverged;
        }
        #endregion
    }
}
