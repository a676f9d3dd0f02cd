using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;

using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    /// <summary>
    /// Implementation of the Graph Embedder for two dimensions and generalization.
    /// </summary>
    public class GEMSolver2D : ForceDirectedSolver
    {
        #region Attributes

        private const double PI = Math.PI;
        private const double TWO_PI = Math.PI * 2.0;

        private double mTargetLength;
        private double mTargetLengthSquared;
        private double mInitialTemperature;
        private double mMinTemperature;
        private double mMaxTemperature;
        private double mCurrentTemperature;
        private int mMinIterations;
        private int mMaxIterations;
        private int mIterationCount;

        /// <summary>
        /// Cosine of pi/8 (22.5 degrees): impulses within that cone count as the same direction,
        /// and within that cone of the reverse as a reversal.
        /// </summary>
        readonly double CRITICAL_VALUE = Math.Cos(0.39269908175);
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor - generally preferred.
        /// </summary>
        /// <param name="fsim">The force simulator to be used for solving the layout problem.</param>
        public GEMSolver2D(ForceSimulator fsim)
            : base(fsim)
        {
            // Only the first two coordinates are ever read or written, so any other dimensionality
            // is rejected up front.
            if (fsim.Dimensions != 2)
                throw (new System.InvalidOperationException("Dimensionality too high for GEM2D solver"));

            mTargetLength = fsim.TargetLength;
            mTargetLengthSquared = mTargetLength * mTargetLength;
            mMinIterations = 10;
            mMaxIterations = 175;  // ceiling of the solver
            mIterationCount = 0;
            // Every temperature is scaled by the target length, so behaviour does not depend on
            // the drawing's units; for example, a length of 50 gives a minimum of 1, a start of 5
            // and a ceiling of 150.
            mMinTemperature = 0.02 * mTargetLength;  // shut off criterion on temperature 
            mMaxTemperature = 3.0 * mTargetLength;
            mInitialTemperature = 0.1 * mTargetLength;
            mCurrentTemperature = 0;

            foreach (ForceItem item in ForceSimulator.Items)
            {
                for (var nd = 0; nd < 2; nd++)
                {
                    // Every node restarts from its initial location, with zero impulse and zero
                    // force, so building a new solver discards earlier progress.
                    item.Location[nd] = item.PreviousLocation[nd] = item.InitialLocation[nd];
                    item.Impulse[nd] = 0.0;
                    item.Force[nd] = 0.0;
                }
                item.Temperature = 0.0;

                if (!item.Fixed)
                {
                    item.Temperature = mInitialTemperature;

                    // Addition to the force proposed by Knee and Frick.
                    item.Location[0] += ForceSimulator.RandomDisplacement(1.0);
                    // A small random offset keeps nodes that share a location from having
                    // identical forces, so they can separate.
                    item.Location[1] += ForceSimulator.RandomDisplacement(1.0);
                }
            }

        }
        #endregion

        // ============================================================================

        #region Methods

        /// <summary>
        /// At each call through a graph drawing algorithm, we need to improve the objective function,
        /// according to the principle of the specific embedder.
        /// </summary>
        /// <returns>A convergence state if 
        /// <blockquote>
        /// between the start temperature and zero, we improve, if the temperature
        /// exceeds the lower threshold, just set the current temperature at that value. 
        /// </blockquote>
        /// </returns>
        public override bool ImproveSolution()
        {
            // Forces must be accumulated before the vertices move, since UpdateVertex reads
            // item.Force.
            ForceSimulator.Accumulate();
            UpdateVertices();
            mCurrentTemperature = ComputeTemperature();

            Converged = false;
            mIterationCount++;
            // At least 10 iterations always run, even if the temperatures start low.
            if (mIterationCount >= mMinIterations)
            {
                if ((mCurrentTemperature <= mMinTemperature) ||
                    (mIterationCount >= mMaxIterations))
                    Converged = true;
            }

            return Converged;
        }

        /// <summary>
        /// Use temperature spreading to drive points to their respective equilibrium.
        /// </summary>
        void UpdateVertices()
        {
            // Update each node value, according to temperatures spread during the
            // impulse propagation stage.
            foreach (ForceItem item in ForceSimulator.Items)
            {
                UpdateVertex(item);
            }

            // Update the ceiling temperature based on the overal extent of the graph.
            var extent = ComputeExtent();
            var val1 = 3.0 * mTargetLength;
            var val2 = 0.02 * extent;
            // The ceiling is the larger of 3 target lengths and 2% of the diagonal, so large
            // drawings may heat further.
            if (val1 > val2) mMaxTemperature = val1;
            else mMaxTemperature = val2;
        }

        /// <summary>
        /// Use an angle metric to generalize the heat transport to progress towards a 
        /// local minimum, (essentially to get it the heck out of the way sometimes).
        /// </summary>
        /// <param name="item">The item being acted on at the present time.</param>
        void UpdateVertex(ForceItem item)
        {
            var nd = 0;

            // Do the Fixed testing.
            if (item.Fixed)
            {
                item.Temperature = 0.0;
                for (nd = 0; nd < 2; nd++)
                {
                    item.Impulse[nd] = 0.0;
                    item.Force[nd] = 0.0;
                }
                return;
            }

            var temp = new double[2];
            // temp receives the unit force direction, and the impulse stored below is that unit
            // vector, so the cosine is between consecutive move directions.
            var magnitude = ForceUtilities.VecUnit(item.Force, temp);
            var cosine = ForceUtilities.VecDot(item.Impulse, temp);

            if (magnitude < (1e-10))
            {
                // With no force, cool quickly; the floor at mMinTemperature means a node never
                // becomes fully still.
                item.Temperature = 0.5 * item.Temperature;
                if (item.Temperature < mMinTemperature)
                {
                    item.Temperature = mMinTemperature;
                }
            }
            else if (cosine > CRITICAL_VALUE)
            {
                // Moving in the same direction again heats the node by 20%, to speed up travel,
                // capped at the ceiling.
                item.Temperature = 1.2 * item.Temperature;
                if (item.Temperature > mMaxTemperature)
                {
                    item.Temperature = mMaxTemperature;
                }
            }
            else if (cosine < -CRITICAL_VALUE)
            {
                // A reversal means oscillation, so the temperature is halved.
                item.Temperature = 0.5 * item.Temperature;
                if (item.Temperature < mMinTemperature)
                {
                    item.Temperature = mMinTemperature;
                }
            }
            else
            {
                item.Temperature = 0.9 * item.Temperature;
                if (item.Temperature < mMinTemperature)
                {
                    item.Temperature = mMinTemperature;
                }
            }

            // Update position 
            for (nd = 0; nd < 2; nd++)
            {
                // The step length equals the temperature, because temp is a unit vector.
                item.PreviousLocation[nd] = item.Location[nd];
                item.Location[nd] += item.Temperature * temp[nd];
                item.Impulse[nd] = temp[nd];
            }

        }

        /// <summary>
        /// Compute the overall extent of the graph as the diagonal of the bounding box
        /// of all vertex locations.
        /// </summary>
        /// <returns>Length of the diagonal of the box in which all the graph's vertices fit.</returns>
        double ComputeExtent()
        {
            // With no items the extent is 0.
            double minX = 0.0, maxX = 0.0, minY = 0.0, maxY = 0.0;
            bool first = true;
            foreach (ForceItem item in ForceSimulator.Items)
            {
                var nower = item.Location[0];  // Next simpleX
                var nowery = item.Location[1]; // Next simpleY
                if (first)
                {
                    minX = maxX = nower;
                    minY = maxY = nowery;
                    first = false;
                }
                else
                {
                    minX = (nower < minX) ? nower : minX;
                    maxX = (nower > maxX) ? nower : maxX;
                    minY = (nowery < minY) ? nowery : minY;
                    maxY = (nowery > maxY) ? nowery : maxY;
                }
            }
            var val = Math.Sqrt(ForceUtilities.Square(maxX - minX) + ForceUtilities.Square(maxY - minY));
            return val;
        }

        /// <summary>
        /// Do a max-reduce on the temperatures of the vertices as a measure of progress.
        /// </summary>
        private double ComputeTemperature()
        {
            // Fixed items have temperature 0, so they do not hold the maximum up.
            var maxTemp = 0.0;
            foreach (ForceItem item in ForceSimulator.Items)
            {
                maxTemp = Math.Max(maxTemp, item.Temperature);
            }
            return maxTemp;
        }

        #endregion
    }
}
