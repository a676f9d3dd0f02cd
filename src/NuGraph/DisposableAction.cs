using System;

namespace i2.Notebook.NuGraph
{
    /// <summary>
    /// Runs an action when disposed, for example to detach an observer from an algorithm. The
    /// action runs at most once.
    /// </summary>
    public sealed class DisposableAction : IDisposable
    {
        private Action mAction;

        public DisposableAction(Action action)
        {
            mAction = action;
        }

        public void Dispose()
        {
            Action action = mAction;
            mAction = null;
            if (action != null)
                action();
        }
    }
}
