/*
 * Records one progress sample per solver iteration and decides when to stop. Each NextIteration
 * call counts the iteration, then appends a residual and a total displacement to two series. Both
 * are divided by item count and target length, scaled to a percentage and capped at 10, and each
 * also gets a running mean over its most recent entries. Displacement is read from the shared
 * ForceSimulator, so NextIteration must run after the solver has moved the items for that
 * iteration. CheckConvergence looks only at the iteration count; the recorded series never affect
 * stopping.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    /// <summary>
    /// Performance monitor for evaluating the behavior of the solver mechanisms in the
    /// graph layout library.
    /// </summary>
    public sealed class IterationMonitor
    {
        #region Attributes

        /// <summary>
        /// We need to have this because we need to inspect the data associated with an item,
        /// to find displacement
        /// </summary>
        ForceSimulator mForceSimulator;

        /// <summary>
        /// Window length for the running means; the constructor sets it to 10.
        /// </summary>
        int mSmoothCount;
        int mMaxIterations;
        /// <summary>
        /// Increased once per NextIteration and compared with mMaxIterations in CheckConvergence.
        /// </summary>
        int mIterationCount;

        // The progress indicators.
        double mInitialResidual;
        /// <summary>
        /// These four lists grow in step, one entry per NextIteration, so index k in each belongs
        /// to iteration k + 1.
        /// </summary>
        List<double> mResidualArray;
        List<double> mSmoothedResiduals;
        List<double> mDisplacementArray;
        List<double> mSmoothedDisplacements;

        public ForceSimulator ForceSimulator
        {
            get { return mForceSimulator; }
        }

        public int MaxIterations
        {
            get { return mMaxIterations; }
        }

        public int IterationCount
        {
            get { return mIterationCount; }
        }

        public double InitialResidual
        {
            get { return mInitialResidual; }
        }

        /// <summary>
        /// Returns the stored list itself, so anything a caller adds also enters later smoothing
        /// windows.
        /// </summary>
        public List<double> Residuals { get { return mResidualArray; } }

        public List<double> SmoothedResiduals { get { return mSmoothedResiduals; } }

        public List<double> Displacements { get { return mDisplacementArray; } }

        public List<double> SmoothedDisplacements { get { return mSmoothedDisplacements; } }

        #endregion

        // ==================================================================================

        #region Constructors

        // Constructor:
        /// <summary>
        /// Default constructor for iteration monitoring.
        /// </summary>
        /// <param name="fsim"></param>
        /// <param name="maxIterations"></param>
        /// <param name="initialResidual"></param>
        public IterationMonitor(ForceSimulator fsim, int maxIterations, double initialResidual)
        {
            mForceSimulator = fsim;
            mSmoothCount = 10;   // Magic number.
            mMaxIterations = maxIterations;
            mIterationCount = 0;
            mInitialResidual = initialResidual;
            // The capacity only presizes the list; it still grows if NextIteration runs more than
            // maxIterations times.
            mResidualArray = new List<double>(maxIterations);
            mSmoothedResiduals = new List<double>(maxIterations);
            mDisplacementArray = new List<double>(maxIterations);
            mSmoothedDisplacements = new List<double>(maxIterations);
        }
        #endregion

        #region Methods

        public void NextIteration(double residual)
        {
            mIterationCount++;
            AddResidual(residual);
            AddDisplacement();
        }

        void AddResidual(double residual)
        {
            // Example: residual 4, 10 items, target length 20 gives 0.4, then 0.02, then 2
            // percent; a residual of 50 would give 25 and be capped to 10.
            var npnt = residual / mForceSimulator.ItemCount;
            var den = mForceSimulator.TargetLength;
            npnt = 100 * (npnt / den);
            npnt = Math.Min(npnt, 10.0);
            mResidualArray.Add(npnt);
            var imax = mResidualArray.Count;
            // Averages at most the last 10 entries: with 3 entries all 3 count, with 15 only
            // indices 5 to 14.
            var imin = System.Math.Max(0, imax - mSmoothCount);
            var sum = 0.0;
            for (var ni = imin; ni < imax; ni++)
            {
                sum += mResidualArray[ni];
            }
            // The Add above makes imax at least 1, so the divisor is never zero.
            var sres = sum / (imax - imin);
            mSmoothedResiduals.Add(sres);
        }

        void AddDisplacement()
        {
            var disp = CalculateTotalDisplacement();
            var npnt = disp / mForceSimulator.ItemCount;
            var den = mForceSimulator.TargetLength;
            npnt = 100 * (npnt / den);
            npnt = Math.Min(npnt, 10.0);
            mDisplacementArray.Add(npnt);
            var imax = mDisplacementArray.Count;
            var imin = System.Math.Max(0, imax - mSmoothCount);
            var sum = 0.0;
            for (var ni = imin; ni < imax; ni++)
            {
                sum += mDisplacementArray[ni];
            }
            var sres = sum / (imax - imin);
            mSmoothedDisplacements.Add(sres);
        }

        /// <summary>
        /// Sums, over all items, the distance each moved from PreviousLocation to Location, which
        /// is how far the layout moved since the previous locations were last saved.
        /// </summary>
        double CalculateTotalDisplacement()
        {
            var rval = 0.0;
            double[] a, b;
            double abdist;
            foreach (ForceItem item in mForceSimulator.Items)
            {
                a = item.PreviousLocation;
                b = item.Location;
                abdist = ForceUtilities.VecDist(a, b);
                rval += abdist;
            }
            return rval;
        }
        #endregion

        /// <summary>
        /// Check convergence for a solver in some meaningful fashion.
        /// </summary>
        /// <returns>True iff iterations reach the limit.</returns>
        public bool CheckConvergence()
        {
            // Set up conditions for convergence. If elapsed iterations reach
            // the limit, return true.
            var conv = (mIterationCount >= mMaxIterations);
            // True once the count reaches the limit, and on every later call.
            return conv;
        }

    }
}
