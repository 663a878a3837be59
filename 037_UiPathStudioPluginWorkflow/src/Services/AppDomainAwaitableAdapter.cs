/*
 * Exposes an AppDomainAwaitable through the IAppDomainAwaitable interface. The first GetAwaiter
 * call builds one adapter around the awaitable's awaiter, and later calls return that same
 * adapter. Dispose releases the adapter only if it was built and leaves the wrapped awaitable
 * undisposed.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class AppDomainAwaitableAdapter<R> : IAppDomainAwaitable<R>, IDisposable
    {
        private readonly AppDomainAwaitable<R> _appDomainAwaitable;
        private readonly Lazy<AppDomainAwaiterAdapter<R>> _adapter;

        public AppDomainAwaitableAdapter(AppDomainAwaitable<R> appDomainAwaitable)
        {
            _appDomainAwaitable = appDomainAwaitable ?? throw new ArgumentNullException(nameof(appDomainAwaitable));

            _adapter = new Lazy<AppDomainAwaiterAdapter<R>>(() =>
            {
                // Building the adapter starts the underlying task, because the adapter's
                // constructor calls Start.
                return new AppDomainAwaiterAdapter<R>(_appDomainAwaitable.GetAwaiter());
            });
        }

        public IAppDomainAwaiter<R> GetAwaiter() { return _adapter.Value; }

        public void Dispose()
        {
            if (_adapter.IsValueCreated)
            {
                _adapter.Value.Dispose();
            }
        }
    }
}
