using System;
using System.Threading;

namespace i2.Notebook.NuGraph.Algorithms.Services
{
    /// <summary>
    /// Default cancel manager: a flag that any thread may set, polled by the running algorithm.
    /// </summary>
    public sealed class CancelManager : ICancelManager
    {
        private int mCancelling;

        public event EventHandler CancelRequested;

        public event EventHandler CancelReset;

        public void Cancel()
        {
            // Only the first request raises CancelRequested.
            int old = Interlocked.Exchange(ref this.mCancelling, 1);
            EventHandler handler = this.CancelRequested;
            if (old == 0 && handler != null)
                handler(this, EventArgs.Empty);
        }

        public bool IsCanceling
        {
            get { return this.mCancelling == 1; }
        }

        public void ResetCancel()
        {
            int old = Interlocked.Exchange(ref this.mCancelling, 0);
            EventHandler handler = this.CancelReset;
            if (old == 1 && handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
