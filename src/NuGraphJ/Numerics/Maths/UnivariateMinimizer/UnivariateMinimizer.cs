using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths.UnivariateMinimizer {
    /// <summary>
    /// An abstract base class providing the Minimizer interface.
    /// </summary>
    /// <remarks>
    /// This generalized implementation of a minimizer allows for a common
    /// interface point.  It is not the aim of this implementation, nor any
    /// inheriting class, to be thread safe.
    /// 
    /// There is one constructor, which initializes the function and
    /// an initial candidate for the minimum.
    /// </remarks>
    public abstract class UnivariateMinimizer {

        #region private members
        /// <summary>
        /// Local representation of instance variable x.
        /// </summary>
        private double m_x_minimum;

        /// <summary>
        /// Local representation of instance variable f_minima.
        /// </summary>
        private double m_f_minimum;

        /// <summary>
        /// Local representation of instance variable tol_abs.
        /// </summary>
        private readonly double m_tol_abs;

        /// <summary>
        /// Local representation of instance variable tol_rel.
        /// </summary>
        private readonly double m_tol_rel;

        /// <summary>
        /// Local representation of instance variable max_iterations.
        /// </summary>
        private readonly int m_max_iterations;

        /// <summary>
        /// Local representation of instance var iteration_count.
        /// </summary>
        private int m_iteration_count;

        /// <summary>
        /// Local representation of number of function calls for a
        /// given minimum.
        /// </summary>
        private int m_evaluation_count;

        /// <summary>
        /// A reference to the single-variable function.
        /// </summary>
        private readonly System.Func<double, double> m_func;
        #endregion

        #region protected members
        /// <summary>
        /// Performs the actual search for the minimum, returning <c> True</c>
        /// if the algorithm successfully terminated within max_iterations.
        /// </summary>
        /// <returns>True if a minimal value was found of f</returns>
        public abstract bool FindMinimum();
        
        /// <summary>
        /// Local x_minimum (Read-Write variable).
        /// </summary>
        public double x_minimum {
            get {
                return m_x_minimum;
            }

            protected set {
                m_x_minimum = value;
            }
        }

        /// <summary>
        /// Local f_minimum (Read-Write variable).
        /// </summary>
        public double f_minimum {
            get {
                return m_f_minimum;
            }

            protected set {
                m_f_minimum = value;
            }
        }

        /// <summary>
        /// Abstract error value.  The learned constant (i.e. empirical) 
        /// for reducing consideration to significant digits less than 
        /// this value.
        /// </summary>
        public double tol_abs {
            get {
                return m_tol_abs;
            }
        }

        /// <summary>
        /// Abstract relative error value.  The learned constant (i.e.
        /// empirical) for reducing consideration to significant digits 
        /// independent to the <see cref="x_minimum"/> value.  tol_abs + tol_rel * x_bar
        /// </summary>
        public double tol_rel {
            get {
                return m_tol_rel;
            }
        }
        
        /// <summary>
        /// Used in <see cref="FindMinimum"/>, the maximum number of times the search is
        /// allowed to iterate.
        /// </summary>
        public int max_iterations {
            get {
                return m_max_iterations;
            }
        }

        /// <summary>
        /// Iteration count (Read-Write variable).
        /// </summary>
        public int iteration_count {
            get {
                return m_iteration_count;
            }

            protected set {
                m_iteration_count = value;
            }
        }

        /// <summary>
        /// <see cref="evaluation_count"/> denotes the number of function evaluations
        /// in order to determine the minimum required by <see cref="FindMinimum"/>.
        /// </summary>
        public int evaluation_count {
            get {
                return m_evaluation_count;
            }

            private set {
                m_evaluation_count = value;
            }
        }

        /// <summary>
        /// Gets the func.
        /// </summary>
        /// <value>The func.</value>
        public System.Func<double, double> func {
            get {
                return m_func;
            }
        }
        #endregion

        #region protected access methods
        /// <summary>
        /// Initializes a new instance of the <see cref="UnivariateMinimizer"/> class.
        /// </summary>
        /// <param name="func">A function definition.</param>
        /// <param name="x_minimum">An initial guess for a minimal point.</param>
        /// <param name="tol_abs">The tol_abs value.</param>
        /// <param name="tol_rel">The tol_rel value.</param>
        /// <param name="max_iterations">The max_iterations.</param>
        public UnivariateMinimizer(System.Func<double, double> func, double x_minimum, double tol_abs, double tol_rel, int max_iterations) {
            // Base state for minimizers that are not thread safe; one evaluation is spent here on
            // the initial guess, so evaluation_count starts at 1.
            m_func = func;

            m_tol_abs = tol_abs;
            m_tol_rel = tol_rel;
            m_max_iterations = max_iterations;
            m_iteration_count = 0;
            m_evaluation_count = 0;

            this.x_minimum = x_minimum;
            // f_minimum is filled in before the derived constructor runs, and the derived
            // constructors rely on it for their checks.
            f_minimum = CountedFunctionEvaluation(x_minimum);
        }

        /// <summary>
        /// Abstract function evaluation method.
        /// </summary>
        /// <remarks>
        /// This function not only calls <see cref="func"/>, but
        /// also keeps track of the total number of function evaluations.
        /// </remarks>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        protected double CountedFunctionEvaluation(double x) {
            // Every call to the function must go through this method so that evaluation_count
            // stays accurate.
            m_evaluation_count++;

            return m_func(x);
        }
        #endregion
    }
}
