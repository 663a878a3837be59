using System;
using System.Threading;

namespace UiPath.Excel
{
    /// <summary>
    /// Runs an action when disposed, once.
    /// </summary>
    internal sealed class DisposableAction : IDisposable
    {
        private Action _action;

        public DisposableAction(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
    }
}
