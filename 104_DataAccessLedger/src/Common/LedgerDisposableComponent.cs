/*
 * Base for disposable components: Dispose calls Dispose(true) and suppresses finalization, and the
 * _disposed flag lets the derived DisposeResources run at most once.
 */
using System;

namespace DataAccess.Ledger.Common
{
    public abstract class LedgerDisposableComponent : IDisposable
    {
        private bool _disposed = false;
        
        protected abstract void DisposeResources();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // With false the object is only marked disposed, and nothing is released.
            if (disposing)
            {
                DisposeResources();
            }
            _disposed = true;
        }
    }
}
