/*
 * Adds random jitter to each item's force, with one independent value per dimension.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    /// <summary>
    /// Generates a random repulsive force within 
    /// a given range from the forceItem.
    /// </summary>
    public class RandomForce : Force
    {
        System.Random mRandom;
        private int mDimensions;
        private ForceSimulator mForceSimulator;
        private double mCoordinateRange;

        public static double DEFAULT_COORDINATE_RANGE = 10;

        public RandomForce(ForceSimulator fsim)
            : this(fsim, DEFAULT_COORDINATE_RANGE)
        {
        }

        /// <summary>
        /// A fixed seed makes the jitter sequence repeat from run to run, unless a generator is
        /// passed in.
        /// </summary>
        public RandomForce(ForceSimulator fsim, double coordinateRange)
            : this(fsim, coordinateRange, new System.Random(12345678))
        {
        }

        public RandomForce(ForceSimulator fsim, double coordinateRange, System.Random rand)
        {
            mForceSimulator = fsim;
            mDimensions = fsim.Dimensions;
            mCoordinateRange = coordinateRange;
            mRandom = rand;
        }

        public double CcoordinateRange     { get { return mCoordinateRange; } }

        public override void GetForce(ForceItem item)
        {
            for (int i = 0; i < mDimensions; i++)
            {
                // NextDouble lies in [0, 1), so each term lies in [-range, range). With the
                // default range of 10, a component moves by up to 10 either way.
                item.Force[i] += mCoordinateRange * ((2.0 * mRandom.NextDouble() - 1.0));
            }
        }
    }
}
