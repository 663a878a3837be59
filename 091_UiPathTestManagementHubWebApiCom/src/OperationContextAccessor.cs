using System;
using System.Threading;

namespace UiPath.TestManagementHub.WebApiCommon
{
    /// <summary>
    /// Keeps the operation context in an AsyncLocal, so each async flow sees its own; a flow that
    /// has none gets a fresh one on first read.
    /// </summary>
    public class OperationContextAccessor : IOperationContextAccessor
    {
        private static readonly AsyncLocal<OperationContext> _current = new AsyncLocal<OperationContext>();

        public OperationContext OperationContext
        {
            get => _current.Value ??= new OperationContext();
            set => _current.Value = value;
        }

        public CancellationToken CancellationToken => OperationContext.CancellationToken;

        public IDisposable SetScoped(Action<OperationContext> setupContext = null)
        {
            var previous = _current.Value;
            var scoped = OperationContext.Clone();
            setupContext?.Invoke(scoped);
            _current.Value = scoped;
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
