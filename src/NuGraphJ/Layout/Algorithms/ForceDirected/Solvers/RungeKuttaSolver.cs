using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    /// <summary>
    /// Fourth-order Runge-Kutta integration of separable second-order
    /// differential equations. Also includes a velocity limit for valid
    /// numerical integration.
    /// </summary>
    public class RungeKuttaSolver : ForceDirectedSolver
    {
        int mTimeStep;
        readonly double mSpeedLimit;
        readonly int mMaxIterations;
        int mIterationCount;
        /// <summary>
        /// One 4 x dims array per item, holding the four Runge-Kutta stage increments of position
        /// (Temp1) and of velocity (Temp2).
        /// </summary>
        List<double[][]> mRungeKuttaTemp1;
        List<double[][]> mRungeKuttaTemp2;

        double[][] GetRungeKuttaTemp1(int i)
        {
            return mRungeKuttaTemp1[i];
        }

        double[][] GetRungeKuttaTemp2(int i)
        {
            return mRungeKuttaTemp2[i];
        }

        /// <summary>
        /// Default constructor for a fourth-order Runge-Kutta solution
        /// mechanism using N-body forces. General settings are a time step
        /// of 100 units, and a speed limit of 1.0 unit per time step.
        /// </summary>
        /// <param name="fsim">Force simulator of the desired graph layout problem.</param>
        public RungeKuttaSolver(ForceSimulator fsim)
            : this(fsim, 100, 1.0)
        {
        }

        /// <summary>
        /// Constructor for the Runge-Kutta mechanism using simulated
        /// springforces.
        /// </summary>
        /// 
        /// <param name="fsim">
        /// The instance of the simulator object on which we would
        /// like to operate using the Runge-Kutta 4th order method.
        /// </param>
        /// 
        /// <param name="timestep">
        /// An integer defining a time step. This is typically in the 100ms
        /// increments that are associated with smooth GUI animation.
        /// </param>
        /// 
        /// <param name="speedLimit">
        /// An arbitrarily set speed limit, above which the integration routine
        /// will take a clip at the velocity.
        /// </param>

        public RungeKuttaSolver(ForceSimulator fsim, int timestep, double speedLimit)
            : base(fsim)
        {
            mTimeStep = timestep;
            mSpeedLimit = speedLimit;
            mIterationCount = 0;
            // The iteration limit is fixed at 200 and cannot be set through the constructors.
            mMaxIterations = 200;

            // Initialize the arrays for Runge Kutta calculations.
            var numberOfItems = fsim.ItemCount;
            var numberOfDimensions = fsim.Dimensions;
            mRungeKuttaTemp1 = new List<double[][]>(numberOfItems);
            mRungeKuttaTemp2 = new List<double[][]>(numberOfItems);
            for (var i = 0; i < numberOfItems; i++)
            {
                // These two types of data must be 4 x nDim arrays.
                var ary1 = NgArray.CreateDoubleMatrix(4, numberOfDimensions);
                var ary2 = NgArray.CreateDoubleMatrix(4, numberOfDimensions);
                for (var j = 0; j < numberOfDimensions; j++)
                {
                    ary1[0][j] = ary1[1][j] = ary1[2][j] = ary1[3][j] = 0;
                    ary2[0][j] = ary2[1][j] = ary2[2][j] = ary2[3][j] = 0;
                }
                mRungeKuttaTemp1.Add(ary1);
                mRungeKuttaTemp2.Add(ary2);
            }
        }

        // --------------------------------------IMPLEMENTATION INTERFACE--------------------------------

        /// <summary>
        /// Improve solutions by iterating
        /// </summary>
        public override bool ImproveSolution()
        {
            // Reflect the data storage requirements.
            var numberOfItems = ItemCount;
            var nDim = Dimensions;

            var tempVector = new double[nDim];

            //
            // Do the first order Euler accumulation.
            // Do not update the vertices until the first pass is complete - all at once.
            //
            // First do the conventional first order accumulation.
            ForceSimulator.Accumulate();
            for (var i = 0; i < numberOfItems; ++i)
            {
                var item = ForceSimulator.Items[i];
                // mTimeStep is an int, but dividing by the double mass gives a double result.
                var dtForce = this.mTimeStep / item.Mass;

                var tempLocations = GetRungeKuttaTemp1(i);
                var tempVelocities = GetRungeKuttaTemp2(i);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    // PreviousLocation keeps the start of this step; every stage moves from it,
                    // and the monitor measures displacement from it.
                    item.PreviousLocation[nd] = item.Location[nd];

                    // Cannot commit yet - just time steps.
                    tempLocations[0][nd] = mTimeStep * item.Velocity[nd];
                    tempVelocities[0][nd] = dtForce * item.Force[nd];

                    // Stage positions are written straight into Location, so the next Accumulate
                    // evaluates forces at the midpoint; this is why all items must be updated
                    // before each Accumulate.
                    item.Location[nd] += 0.5 * tempLocations[0][nd];
                }
            }

            //
            // Next order calculations.
            //

            ForceSimulator.Accumulate();
            for (var i = 0; i < numberOfItems; ++i)
            {
                var item = ForceSimulator.Items[i];
                var dtForce = this.mTimeStep / item.Mass;

                var tempLocations = GetRungeKuttaTemp1(i);
                var tempVelocities = GetRungeKuttaTemp2(i);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    tempVector[nd] = item.Velocity[nd] + 0.5 * tempVelocities[0][nd];
                }
                // Stage velocities are clipped, so a fast node's stage displacement is at most
                // mTimeStep * mSpeedLimit.
                this.ApplySpeedLimit(tempVector);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    tempLocations[1][nd] = mTimeStep * tempVector[nd];
                    tempVelocities[1][nd] = dtForce * item.Force[nd];

                    item.Location[nd] = item.PreviousLocation[nd] + 0.5 * tempLocations[1][nd];
                }
            }

            //
            // Next order calculations.
            //

            this.ForceSimulator.Accumulate();
            for (var i = 0; i < numberOfItems; ++i)
            {
                var item = ForceSimulator.Items[i];
                var dtForce = this.mTimeStep / item.Mass;

                var tempLocations = GetRungeKuttaTemp1(i);
                var tempVelocities = GetRungeKuttaTemp2(i);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    tempVector[nd] = item.Velocity[nd] + 0.5 * tempVelocities[1][nd];
                }
                this.ApplySpeedLimit(tempVector);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    tempLocations[2][nd] = mTimeStep * tempVector[nd];
                    tempVelocities[2][nd] = dtForce * item.Force[nd];

                    // The third stage moves by the full k3 step, so the fourth stage forces are
                    // evaluated at the start plus k3.
                    item.Location[nd] = item.PreviousLocation[nd] + tempLocations[2][nd];
                }
            }

            //
            // Order four calculations.
            //

            this.ForceSimulator.Accumulate();
            for (var i = 0; i < numberOfItems; ++i)
            {
                var item = ForceSimulator.Items[i];
                var dtForce = this.mTimeStep / item.Mass;

                var tempLocations = GetRungeKuttaTemp1(i);
                var tempVelocities = GetRungeKuttaTemp2(i);

                var prevLoc = item.PreviousLocation;

                for (var nd = 0; nd < nDim; ++nd)
                {
                    // The full-step velocity for stage four uses k3 unhalved.
                    tempVector[nd] = item.Velocity[nd] + tempVelocities[2][nd];
                }

                this.ApplySpeedLimit(tempVector);

                for (var nd = 0; nd < nDim; ++nd)
                {
                    tempLocations[3][nd] = mTimeStep * tempVector[nd];
                    tempVelocities[3][nd] = dtForce * item.Force[nd];

                    // Weighted Runge-Kutta combination (k1 + 2k2 + 2k3 + k4) / 6, taken from the
                    // start of the step.
                    item.Location[nd] = prevLoc[nd] + (tempLocations[0][nd] + tempLocations[3][nd]) / 6.0 + (tempLocations[1][nd] + tempLocations[2][nd]) / 3.0;
                    tempVector[nd] = item.Velocity[nd] + (tempVelocities[0][nd] + tempVelocities[3][nd]) / 6.0 + (tempVelocities[1][nd] + tempVelocities[2][nd]) / 3.0;
                }

                // The new velocity is clipped, so no item is stored faster than mSpeedLimit.
                this.ApplySpeedLimit(tempVector);
                for (var nd = 0; nd < nDim; ++nd)
                {
                    item.Velocity[nd] = tempVector[nd];
                }
            }

            // Evaluate the convergence criterion and set the state.
            Converged = (++mIterationCount >= mMaxIterations);
            return Converged;
        }

        /// <summary>
        /// Scales a vector so that its length does not exceed the speed limit. For numerical
        /// integration purposes, it is important to limit the speed of any vertex.
        /// </summary>
        /// <param name="v">A vector to be scaled so that it meets an artificial speed limit.</param>
        private void ApplySpeedLimit(double[] v)
        {
            var dim = this.Dimensions;
            var sumOfSquares = 0.0;
            for (var i = 0; i < dim; ++i)
            {
                sumOfSquares += v[i] * v[i];
            }
            sumOfSquares = Math.Sqrt(sumOfSquares);
            if (sumOfSquares > mSpeedLimit)
            {
                for (var i = 0; i < dim; ++i)
                {
                    // Rescales the vector to length exactly mSpeedLimit while keeping its
                    // direction.
                    v[i] = mSpeedLimit * v[i] / sumOfSquares;
                }
            }
        }
    }
}
