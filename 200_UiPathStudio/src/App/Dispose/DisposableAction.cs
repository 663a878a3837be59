using System;
using System.Threading;

namespace UiPath.Studio.App.Dispose
{
    /// <summary>
    /// Runs the action when disposed, once however often it is disposed.
    /// </summary>
    public sealed class DisposableAction : IDisposable
    {
        private Action _action;

        public DisposableAction(Action action)
        {
            _action = action;
        }

        public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
    }
}
