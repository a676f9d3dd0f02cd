using System;

namespace i2.Notebook.NuGraphJ.Computations
{
    /// <summary>
    /// Tells a computation whether its NgCancellationTokenSource has been cancelled. None (and
    /// default) belongs to no source and can never be cancelled.
    /// </summary>
    public struct NgCancellationToken
    {
        private readonly NgCancellationTokenSource _source;

        internal NgCancellationToken(NgCancellationTokenSource source)
        {
            _source = source;
        }

        public static NgCancellationToken None
        {
            get { return default(NgCancellationToken); }
        }

        public bool CanBeCancelled
        {
            get { return _source != null; }
        }

        public bool IsCancellationRequested
        {
            get { return _source != null && _source.IsCancellationRequested; }
        }

        public void ThrowIfCancellationRequested()
        {
            if (IsCancellationRequested)
                throw new OperationCanceledException();
        }
    }
}
