/*
 * Holds a cancellation flag that is set at most once and read back through
 * IsCancellationRequested, plus a disposed flag that stops later Cancel calls from setting it.
 * Each read of Token wraps this source in a new token value.
 */
using System;

namespace i2.Notebook.NuGraphJ.Computations
{
    public sealed class NgCancellationTokenSource : IDisposable
    {
        internal static readonly NgCancellationTokenSource NoneSource = new NgCancellationTokenSource();

        private bool _cancelled;

        private bool _disposed;

        public NgCancellationTokenSource()
        {
            _cancelled = false;
            _disposed = false;
        }

        public NgCancellationToken Token
        {
            get { return new NgCancellationToken(this); }
        }

        public bool IsCancellationRequested
        {
            get { return _cancelled; }
        }

        public void Cancel()
        {
            Cancel(false);
        }

        public void Cancel(bool throwOnFirstException)
        {
            // Cancel returns early after Dispose, so a source disposed before cancelling keeps
            // IsCancellationRequested false from then on.
            if (_disposed)
                return;
            if (_cancelled)
                return;
            _cancelled = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    _disposed = true;
                }
            }
        }
    }
}
