using System;
using System.Threading;

namespace UiPath.Orchestrator.Core.Providers
{
    /// <summary>
    /// The cancellation token of the current operation (a request or a background task), carried
    /// along its async flow; none when nothing set one.
    /// </summary>
    public static class UiCancellationTokenProvider
    {
        private static readonly AsyncLocal<CancellationToken?> _current = new AsyncLocal<CancellationToken?>();

        public static CancellationToken Current => _current.Value ?? CancellationToken.None;

        /// <summary>
        /// Makes the token current until the returned scope is disposed, which restores the
        /// previous one.
        /// </summary>
        public static IDisposable SetCurrent(CancellationToken cancellationToken)
        {
            var previous = _current.Value;
            _current.Value = cancellationToken;
            return new Scope(() => _current.Value = previous);
        }

        private sealed class Scope : IDisposable
        {
            private Action _restore;

            public Scope(Action restore) => _restore = restore;

            public void Dispose()
            {
                _restore?.Invoke();
                _restore = null;
            }
        }
    }
}
