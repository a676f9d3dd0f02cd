using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer {
    /// <summary>
    /// An implementation of a the Brent minimizer as described by Richard Brent
    /// in his 1973 book entitled <i>Algorithms for Minimization Without Derivatives</i>.
    /// 
    /// This approach combines a combination of guessing with interpolation. If guessing 
    /// fails, or if it does not sufficiently reduce the minima, then it switches to an
    /// interpolation (using a inverse parabolic interpolation through the latest three
    /// estimates on the minima) that tends to require fewer function evalutions than
    /// a Fibonacci search.  
    /// </summary>
    public sealed class BrentMinimizer : UnivariateBracketedMinimizer {

        #region private private members
        /*
         * A constant utilized by BrentMinimizer referred to as the golden ratio.
         */
        private const double GOLDEN_RATIO = 0.381966;
        
        /*
         * A constant utilized by Brent refered to as the square root of epsilon.
         */
        private const double SQRT_DBL_EPSILON = 1.4901161193847656e-08;

        /*
         * instance variables.
         */
        private double m_d;
        private double m_e;
        private double m_v;
        private double m_w;
        private double m_f_v;
        private double m_f_w;
        #endregion

        #region private accessor methods
        private double d {
            get {
                return m_d;
            }
            set {
                m_d = value;
            }
        }

        private double e {
            get {
                return m_e;
            }
            set {
                m_e = value;
            }
        }

        private double v {
            get {
                return m_v;
            }
            set {
                m_v = value;
            }
        }

        private double w {
            get {
                return m_w;
            }
            set {
                m_w = value;
            }
        }

        private double f_v {
            get {
                return m_f_v;
            }
            set {
                m_f_v = value;
            }
        }

        private double f_w {
            get {
                return m_f_w;
            }
            set {
                m_f_w = value;
            }
        }
        #endregion
        #region public protected access methods
        /// <summary>
        /// Initializes a new instance of the <see cref="BrentMinimizer"/> class.
        /// </summary>
        /// <param name="func">The func.</param>
        /// <param name="x_minimum">The x_minimum.</param>
        /// <param name="x_lower">The x_lower.</param>
        /// <param name="x_upper">The x_upper.</param>
        /// <param name="tol_abs">The tol_abs.</param>
        /// <param name="tol_rel">The tol_rel.</param>
        /// <param name="max_iterations">The max_iterations.</param>
        public BrentMinimizer(System.Func<double, double> func, double x_minimum, double x_lower, double x_upper, double tol_abs, double tol_rel, int max_iterations) : base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations) {
            // The first interior point is set at 0.381966 of the width, which is 1 minus 1/phi,
            // and is used for both v and w.
            m_v = x_lower + GOLDEN_RATIO * (x_upper - x_lower);
            m_f_v = CountedFunctionEvaluation(m_v);

            m_w = m_v;
            m_f_w = m_f_v;

            m_d = 0;
            m_e = 0;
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

            double a = x_lower;
            double b = x_upper;

            double x = x_minimum;
            double f = f_minimum;

            double dist_lower = x - a;
            double dist_upper = b - x;
                
            double sqrt_eps = SQRT_DBL_EPSILON * Math.Abs(x);
            double tol1 = sqrt_eps;

            double p = 0;
            double q = 0;
            double r = 0;

            double tol2 = 0.5 * (a + b);

            // A parabola through x, w and v is tried only when the step before last was larger
            // than the tolerance; p/q is the offset to its vertex.
            if (Math.Abs(e) > tol1) {
                r = (x-w)*(f-f_v);
                q = (x-v)*(f-f_w);
                p = (x-v)*q-(x-w)*r;
                q = 2*(q-r);

                if (q > 0) {
                    p = -p;
                } else {
                    q = -q;
                }

                r = e;
                e = m_d;
            }

            // The parabolic step is accepted only if it is shorter than half the step before last
            // and lands inside the bracket.
            if ((Math.Abs(p) < Math.Abs(0.5*q*r)) && p < (q*dist_lower) && p < (q*dist_upper)) {
                double t2 = 2*tol1;
                m_d = p/q;

                double u = x + m_d;

                // A step that lands within 2 tol1 of an end is replaced by a minimum step towards
                // the middle.
                if ((u - a < t2) || (b - u < t2)) {
                    m_d = x < tol2 ? tol1 : -tol1;
                }
            } else {
                // Otherwise a golden step is taken into the larger part of the bracket.
                m_e = x < tol2 ? b-x : -(x-a);
                m_d = GOLDEN_RATIO * m_e;
            }

            double u1;
            double f_u;

            // Steps shorter than tol1 are widened to tol1 so that the new point differs from x.
            if (Math.Abs(m_d) >= tol1) {
                u1 = x + m_d;
            } else {
                u1 = x + (m_d > 0 ? tol1 : -tol1);
            }

            f_u = CountedFunctionEvaluation(u1);

            // On improvement the bracket shrinks to the side of u1, x becomes the new w and the
            // old w becomes v.
            if (f_u <= f) {
                if (u1 < x) {
                    x_upper = x;
                    f_upper = f;
                } else {
                    x_lower = x;
                    f_lower = f;
                }

                v = w;
                f_v = f_w;
                w = x;
                f_w = f;

                x_minimum = u1;
                f_minimum = f_u;

                return isConverged;
            }
            
            // Without improvement u1 becomes a new end of the bracket, and x is kept.
            if (u1 < x) {
                x_lower = u1;
                f_lower = f_u;
            } else {
                x_upper = u1;
                f_upper = f_u;
            }

            if (f_u <= f_w || w == x) {
                v = w;
                f_v = f_w;
                w = u1;
                f_w = f_u;

                return isConverged;
            } 
            
            if (f_u <= f_v || v == x || v == w) {
                v = u1;
                f_v = f_u;

                return isConverged;
            }

            return isConverged;
        }
        #endregion
    }
}
