using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    /// <summary>
    /// <para>
    /// Very general class for making use of first order optimization routines such
    /// as steepest descent and conjugate gradient. The strategy used here is similar in 
    /// spirit to the force-directed approach embodied in the Kamada and Kawai algorithm for 
    /// drawing graphs. The idea is to obtain a smooth, nonnegative function, that is representative
    /// of the total disorder in the graph layout. By minimizing this function, (through optimization), 
    /// one obtains the ordering relation that one seeks in thinking about the layout problem.
    /// </para>
    /// <para>
    /// The strategy has two parts. First find a descent direction with respect to the function that we 
    /// want to minimize. Then go some specified distance along the line in the specified direction, 
    /// verify descent according to the Wolfe conditions (at this distance), repeat at this next location.
    /// </para>
    /// </summary>
    public abstract class FirstOrderOptimizationSolver : ForceDirectedSolver
    {
        // Working vectors for solving.
        protected double[][] mNegativeGradient;
        /// <summary>
        /// Allocated by the derived solver on its first ComputeDescentDirection call, after the
        /// negative gradient exists; LineSearch reads it, so it must be non-null before the first
        /// line search.
        /// </summary>
        protected double[][] mDescentDirection;
        protected double[][] mPenaltyVector;

        // Holds the agreesiveness with which we violate a constraint.
        protected double mPenaltyFactor;

        // Holds the largest acceptable cosine for the line search.
        protected double mMaxCos;

        /// <summary>
        /// Step size carries over between iterations, so each line search starts from the distance
        /// the previous one settled on.
        /// </summary>
        private double mStepSize;
        /// <summary>
        /// Distance already travelled along the current direction; Step moves only by the
        /// difference, so bisection can go back as well as forward.
        /// </summary>
        private double mPreviousStepSize;

        private int mMaxIterations;

        /// <summary>
        /// Records residuals and displacements per iteration and decides when to stop.
        /// </summary>
        protected IterationMonitor mIterationMonitor;

        /// <summary>
        /// Set up the solver with its accuracy and iteration limit.
        /// </summary>
        /// <param name="fsim">The force simulator of the layout problem.</param>
        /// <param name="accuracy">Largest acceptable cosine for the line search.</param>
        /// <param name="maxIterations">Maximum iterations after which the solver will terminate.</param>
        protected FirstOrderOptimizationSolver(ForceSimulator fsim, double accuracy, int maxIterations)
            : base(fsim)
        {
            mNegativeGradient = null;
            mDescentDirection = null;
            mPenaltyVector = null;
            mPenaltyFactor = 0;
            mMaxCos = accuracy;
            mStepSize = 0.1;
            mPreviousStepSize = 0;
            mMaxIterations = maxIterations;
            mIterationMonitor = null;
        }

        // Common to all classes.
        /// <summary>
        /// Any particular solver must calculate the descent direction. This is 
        /// number 1 in the algorithm.
        /// </summary>
        protected abstract void ComputeDescentDirection();

        // =============================================================================================
        // ABSTRACT INTERFACE IMPLEMENTATION.

        /// <summary>
        /// One revision in the overall optimization scheme.
        /// </summary>
        public override Boolean ImproveSolution()
        {
            // Devolve responsibility to the ForceSimulator.
            ForceSimulator.UpdatePreviousLocation();

            // Get access to the number of items being laid out.
            var itemCount = ItemCount;
            var dims = Dimensions;

            // This will be returned if we are already at a stationary point.
            double residual;

            // Handle the first iteration at the commencement of this method.
            if (mNegativeGradient == null)
            {
                // First time through.
                mNegativeGradient = NgArray.CreateDoubleMatrix(itemCount, dims);
                // The penalty vector is allocated even when the simulator is unconstrained, so
                // GetNegativeGradient never needs a null check.
                mPenaltyVector = NgArray.CreateDoubleMatrix(itemCount, dims);
                GetNegativeGradient();
                residual = L2Norm(mNegativeGradient);
                // The monitor is created once from the first residual; later calls reuse it, so
                // the iteration limit counts across all ImproveSolution calls.
                mIterationMonitor = new IterationMonitor(ForceSimulator, mMaxIterations, residual);
            }

            // Each solver must calculate the descent direction.
            ComputeDescentDirection();

            // According to Nocedal and Wright we should be able to use 1.
            // Linesearch, in this implementation, has the side effect of putting us in 
            // the new place for the next iteration.
            residual = LineSearch();

            // The monitor measures displacement against the locations saved by
            // UpdatePreviousLocation at the top of this method, so that call must come before the
            // line search.
            mIterationMonitor.NextIteration(residual);
            Converged = mIterationMonitor.CheckConvergence();

            // Return the status.
            return Converged;
        }

        // ============================================================================

        /// <summary>
        /// Calculate the penalty vector if we are constrained, and additionally construct
        /// the negative gradient.
        /// </summary>
        void GetNegativeGradient()
        {
            // Call down to the ForceSimulator.
            ForceSimulator.GetNegativeGradient(mNegativeGradient);

            // Do the "constraint penalty" calculation if required.
            if (ForceSimulator.Constrained)
            {
                // The penalty vector must be filled before the factor is computed, because the
                // factor depends on its norm and on its angle to the gradient.
                GetPenaltyVector();
                ComputePenaltyFactor();

                // We now have the penalty vector and the needed factor, so do the blending.
                var itemCount = ItemCount;
                var dims = Dimensions;

                for (var i = 0; i < itemCount; i++)
                {
                    for (var d = 0; d < dims; d++)
                    {
                        // Blending is done in place, so from here on mNegativeGradient holds
                        // gradient plus penalty, and every later norm and dot product sees the
                        // blended vector.
                        mNegativeGradient[i][d] += mPenaltyFactor * mPenaltyVector[i][d];
                    }
                }
            }
        }

        void ComputePenaltyFactor()
        {
            var pev = L2Norm(mNegativeGradient);
            var pec = L2Norm(mPenaltyVector);
            if (pec == 0)
            {
                // Then there is no penalty.
                mPenaltyFactor = 0;
                return;
            }

            // There may be a penalty, plenty of it.
            if (pev == 0)
            {
                // Then we are at a stationary point - follow the constraint.
                mPenaltyFactor = 1.0;
                return;
            }

            // Other situations. 
            var cos = DotProduct(mNegativeGradient, mPenaltyVector) / (pev * pec);
            // With cos = 0.5 (penalty mostly aligned) the first term is clamped to 1e-8, giving
            // almost no penalty; with cos = -1 it is about 1, scaled up to at least pev/pec, so an
            // opposing constraint can outweigh the gradient.
            mPenaltyFactor = Math.Max(1e-8, 1e-8 - cos) * Math.Max(1.0, pev / pec);
        }

        /// <summary>
        /// Calculate the vector that will push towards compliance with constraints.
        /// </summary>
        void GetPenaltyVector()
        {
            ForceSimulator.GetPenaltyVector(mPenaltyVector);
        }

        /// <summary>
        /// Conducts the iterative linesearch that continues until angle conditions are met.
        /// </summary>
        /// <returns>Residual measurement after the step needs to be known for stopping condition.</returns>
        protected double LineSearch()
        {
            // Each line search starts at distance zero along the new direction, so the first Step
            // moves by the full carried-over step size.
            mPreviousStepSize = 0;
            var itemCount = ItemCount;

            var ng = L2Norm(mDescentDirection);
            // A tiny direction means the derived solver found nothing to follow; returning 0 skips
            // the step and leaves the nodes where they are.
            if (ng < (1.0e-4))
            {
                return 0; // No step as we have found an epsilon critical point.
            }

            var residual = L2Norm(mNegativeGradient);

            // Move to the next point.
            Step();

            // This calculation is essential for conditionally convergent series.
            GetNegativeGradient();
            residual = L2Norm(mNegativeGradient);

            // Calculate the cosine of the angle that we wish to limit.
            var ng2 = ng * residual;

            // The cosine between the new negative gradient and the search direction: negative
            // means the step overshot the minimum along the line, above mMaxCos means it stopped
            // too short.
            var costh = DotProduct(mNegativeGradient, mDescentDirection) / ng2;
            var dmin = 0.0;
            // MaxValue marks "no upper bound yet"; while it holds, the step doubles instead of
            // bisecting.
            var dmax = double.MaxValue;

            // Are we within agreed tolerance?
            while ((costh < 0 || costh > mMaxCos) && (dmax - dmin > 1e-8))
            {
                // Do not converge.
                if (costh < 0)
                {
                    // We currently have an upper bound of dmax.
                    dmax = mStepSize;

                    // Set the next guess at a new distance.
                    mStepSize = (dmin + dmax) / 2.0;
                }
                else if (dmax < double.MaxValue)
                {
                    // We have some kind of upper bound.
                    dmin = mStepSize;
                    // Bisection between a step known to be too short and one known to overshoot.
                    mStepSize = (dmin + dmax) / 2.0;
                }
                else
                {
                    // We have no upper bound - just keep going.
                    dmin = mStepSize;
                    // For example, steps 0.1, 0.2, 0.4 and so on until an overshoot gives an upper
                    // bound.
                    mStepSize *= 2.0;
                }

                // Move to the next point.
                Step();

                // This calculation is essential for conditionally convergent series.
                GetNegativeGradient();

                // Calculate the cosine of the angle that we wish to limit.
                var ng4 = L2Norm(mNegativeGradient);

                // ng is the direction norm fixed before the loop; only the gradient norm changes
                // per trial.
                ng2 = ng * ng4;
                costh = DotProduct(mNegativeGradient, mDescentDirection) / ng2;
            }

            // Return the "residual".
            return L2Norm(mNegativeGradient);
        }

        /// <summary>
        /// Instance where force simulator does the work of applying forces as constraints and
        /// distributing point calculations.
        /// </summary>
        void Step()
        {
            // Moves only by the increment from the last trial point, so the total displacement
            // along the direction always equals mStepSize.
            var dist = mStepSize - mPreviousStepSize;
            ForceSimulator.UpdateLocation(dist, mDescentDirection);
            // Recorded so the next Step, or the next bisection, is measured from this point.
            mPreviousStepSize = mStepSize;
        }

        // ===========================================================================

        protected double DotProduct(double[][] u, double[][] v)
        {
            var items = ItemCount;
            var dims = Dimensions;
            var rv = 0.0;
            for (var nitem = 0; nitem < items; nitem++)
            {
                for (var ndim = 0; ndim < dims; ndim++)
                {
                    rv += u[nitem][ndim] * v[nitem][ndim];
                }
            }
            return rv;
        }

        protected double L2Norm(double[][] vect)
        {
            return Math.Sqrt(DotProduct(vect, vect));
        }

        /// <summary>
        /// Calculate the greatest absolute value of the elements of an array.
        /// </summary>
        protected double LInfinityNorm(double[][] vect)
        {
            var items = ItemCount;
            var dims = Dimensions;
            var maxVal = 0.0;
            for (var nitem = 0; nitem < items; nitem++)
            {
                for (var ndim = 0; ndim < dims; ndim++)
                {
                    // Starts at 0, so an empty set or an all-zero vector yields 0.
                    maxVal = Math.Max(maxVal, Math.Abs(vect[nitem][ndim]));
                }
            }
            return maxVal;
        }

    }
}
