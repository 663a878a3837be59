/*
 * Base for components that release resources through IDisposable. Dispose calls the subclass's
 * DisposeResources at most once, since the _disposed flag turns later calls into no-ops. It also
 * suppresses finalization.
 */
using System;

namespace UiPath.Platform.Ledger.Common
{
    public abstract class LedgerDisposableComponent : IDisposable
    {
        private bool _disposed = default;
        protected abstract void DisposeResources();
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                DisposeResources();
            }
            _disposed = true;
        }
    }
}
