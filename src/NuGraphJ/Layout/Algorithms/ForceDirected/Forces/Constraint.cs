/*
 * Abstract base for constraints bound to a single ForceSimulator; each subclass adjusts the jagged
 * penalty array passed to Apply.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
    {
    public abstract class Constraint
        {
        public ForceSimulator ForceSimulator
            {
            get { return ( mForceSimulator ); }
            }

        public abstract void Apply( double[][] penalty );

        #region Constructors and Destructors

        protected Constraint( ForceSimulator forceSimulator ) 
            {
            mForceSimulator = forceSimulator;
            }
        #endregion Constructors and Destructors

        #region Variables

        private ForceSimulator mForceSimulator;

        #endregion Variables
        }
    }
