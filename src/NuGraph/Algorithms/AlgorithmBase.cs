/*
 * Base of every graph algorithm. It stores the visited graph and builds the services in the
 * constructor, so a derived constructor can already subscribe to the cancel manager. An algorithm
 * run by a host shares the host's cancel manager, so cancelling the host cancels it too. Compute
 * runs Initialize and InternalCompute between the Started and the Finished or Aborted events;
 * derived classes poll Services.CancelManager.IsCanceling and return early when it is set.
 */
using System;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms
{
    public abstract class AlgorithmBase<TGraph, TVertex, TEdge> :
        IAlgorithm<TGraph, TVertex, TEdge>,
        IComputationComponent
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly TGraph mVisitedGraph;
        private readonly IComputationServices mServices;
        /// <summary>
        /// True when the cancel manager was created here rather than taken from a host.
        /// </summary>
        private readonly bool mOwnsCancelManager;
        private readonly object mSyncRoot = new object();
        private volatile ComputationState mState = ComputationState.NotRunning;

        /// <param name="host">The algorithm whose cancel manager is shared, or null.</param>
        protected AlgorithmBase(IComputationComponent host, TGraph visitedGraph)
        {
            this.mVisitedGraph = visitedGraph;
            if (host == null)
            {
                this.mServices = new ComputationServices(new CancelManager());
                this.mOwnsCancelManager = true;
            }
            else
                this.mServices = new ComputationServices(host.Services.CancelManager);
        }

        public TGraph VisitedGraph
        {
            get { return this.mVisitedGraph; }
        }

        public IComputationServices Services
        {
            get { return this.mServices; }
        }

        public T GetService<T>() where T : IComputationService
        {
            T service;
            if (!this.TryGetService<T>(out service))
                throw new InvalidOperationException("service " + typeof(T).Name + " not available");
            return service;
        }

        public bool TryGetService<T>(out T service) where T : IComputationService
        {
            object cancelManager = this.mServices.CancelManager;
            if (cancelManager is T)
            {
                service = (T)cancelManager;
                return true;
            }
            service = default(T);
            return false;
        }

        public object SyncRoot
        {
            get { return this.mSyncRoot; }
        }

        public ComputationState State
        {
            get { return this.mState; }
        }

        public event EventHandler StateChanged;

        public event EventHandler Started;

        public event EventHandler Finished;

        public event EventHandler Aborted;

        /// <summary>
        /// Runs InternalCompute. A cancel request made before or during the run ends it Aborted;
        /// an own cancel manager is then reset, so the next Compute runs again.
        /// </summary>
        public void Compute()
        {
            this.ChangeState(ComputationState.Running);
            this.Raise(this.Started);
            this.Initialize();
            this.InternalCompute();
            if (this.mServices.CancelManager.IsCanceling)
            {
                this.ChangeState(ComputationState.Aborted);
                this.Raise(this.Aborted);
                if (this.mOwnsCancelManager)
                    this.mServices.CancelManager.ResetCancel();
            }
            else
            {
                this.ChangeState(ComputationState.Finished);
                this.Raise(this.Finished);
            }
        }

        /// <summary>
        /// Runs before InternalCompute on every Compute, to reset what a run builds.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        protected abstract void InternalCompute();

        /// <summary>
        /// Requests cancellation through the cancel manager; the run stops at its next check.
        /// </summary>
        public void Abort()
        {
            lock (this.mSyncRoot)
            {
                if (this.mState == ComputationState.Running)
                    this.ChangeState(ComputationState.PendingAbortion);
            }
            this.mServices.CancelManager.Cancel();
        }

        private void ChangeState(ComputationState state)
        {
            lock (this.mSyncRoot)
            {
                this.mState = state;
            }
            this.Raise(this.StateChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
