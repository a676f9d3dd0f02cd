using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    /// <summary>
    /// First order solver that uses the negative gradient as the descent direction.
    /// </summary>
    public class SteepestDescentSolver : FirstOrderOptimizationSolver
    {
        #region Static Attributes

        public static double DefaultAccuracy = 0.5;

        public static int DefaultMaxIterations = 200;
        #endregion

        #region Constructors

        // Constructor.

        /// <summary>
        /// Default constructor for this descent method.
        /// </summary>
        public SteepestDescentSolver(ForceSimulator fsim)
            : this(fsim, DefaultAccuracy, DefaultMaxIterations)
        {
        }

        /// <summary>
        /// Constructor for this descent method.
        /// </summary>
        public SteepestDescentSolver(ForceSimulator fsim, int maxIterations)
            : this(fsim, DefaultAccuracy, maxIterations)
        {
        }

        /// <summary>
        /// Constructor for this descent method with a given accuracy.
        /// </summary>
        public SteepestDescentSolver(ForceSimulator fsim, double accuracy, int maxIterations)
            : base(fsim, accuracy, maxIterations)
        {
        }
        #endregion

        #region Methods

        //
        // NG implementation of abstract interface.
        //

        /// <summary>
        /// Method to be implemented by the algorithm class.
        /// </summary>
        protected override void ComputeDescentDirection()
        {
            // Get access to the number of items being laid out.
            var items = ItemCount;
            var dims = Dimensions;

            // Allocated once and then overwritten on each call; this is a copy, not an alias, of
            // the negative gradient.
            if (mDescentDirection == null)
            {
                mDescentDirection = NgArray.CreateDoubleMatrix(items, dims);
            }
            for (var nitem = 0; nitem < items; nitem++)
            {
                for (var ndim = 0; ndim < dims; ndim++)
                {
                    // The copy keeps the direction fixed during the line search, while
                    // GetNegativeGradient overwrites mNegativeGradient at each trial point.
                    mDescentDirection[nitem][ndim] = mNegativeGradient[nitem][ndim];
                }
            }
        }
        #endregion
    }
}
