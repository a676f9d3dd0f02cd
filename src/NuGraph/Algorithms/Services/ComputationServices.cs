using System;

namespace i2.Notebook.NuGraph.Algorithms.Services
{
    /// <summary>
    /// The services bundle an algorithm hands out: its cancel manager.
    /// </summary>
    public sealed class ComputationServices : IComputationServices
    {
        private readonly ICancelManager mCancelManager;

        public ComputationServices(ICancelManager cancelManager)
        {
            if (cancelManager == null)
                throw new ArgumentNullException("cancelManager");
            this.mCancelManager = cancelManager;
        }

        public ICancelManager CancelManager
        {
            get { return this.mCancelManager; }
        }
    }
}
