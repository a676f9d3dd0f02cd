using System;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// Runs the given action when disposed, and only the first time.
    /// </summary>
    public sealed class NgDisposableAction : IDisposable
    {
        private Action _action;

        public NgDisposableAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            Action action = _action;
            _action = null;
            if (action != null)
                action();
        }
    }
}
