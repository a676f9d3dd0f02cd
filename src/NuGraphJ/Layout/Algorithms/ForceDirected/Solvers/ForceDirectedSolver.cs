/*
 * Base for layout solvers. It keeps the simulator it works on and a converged flag that only
 * subclasses can set.
 */
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers
{
    public abstract class ForceDirectedSolver
    {
        private ForceSimulator mForceSimulator;
        private bool mConverged;

        public abstract bool ImproveSolution();

        protected ForceDirectedSolver(ForceSimulator fsim)
        {
            mForceSimulator = fsim;
            mConverged = false;
        }

        public ForceSimulator ForceSimulator
        {
            get { return mForceSimulator; }
        }

        public bool Converged
        {
            get { return mConverged; }
            protected set { mConverged = value; }
        }

        /// <summary>
        /// ItemCount and Dimensions read straight through to the simulator, so they follow any
        /// change to it.
        /// </summary>
        protected int ItemCount     {
          get { return mForceSimulator.ItemCount; }
        }

        protected int Dimensions    {
          get { return mForceSimulator.Dimensions; }
        }
    }
}
