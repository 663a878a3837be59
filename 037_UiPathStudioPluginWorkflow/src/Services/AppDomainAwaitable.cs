/*
 * Wraps a cancellable task factory in a remotable object that can be awaited from another
 * application domain. The first GetAwaiter call creates the awaiter, and later calls return that
 * same awaiter. The awaiter gets the factory and the token of a source owned here, so Cancel
 * reaches whatever task the factory started. Disposal releases the token source and, if one was
 * created, the awaiter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class AppDomainAwaitable<R> : MarshalByRefServiceBase
    {
        private readonly CancellationTokenSource _cts;
        private readonly Func<CancellationToken, Task<R>> _taskFactory;
        private readonly Lazy<AppDomainAwaiter<R>> _awaiter;

        public AppDomainAwaitable(Func<CancellationToken, Task<R>> taskFactory)
        {
            _taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
            _cts = new CancellationTokenSource();
            _awaiter = new Lazy<AppDomainAwaiter<R>>(() =>
            {
                return new AppDomainAwaiter<R>(_taskFactory, _cts.Token);
            });
        }

        public AppDomainAwaiter<R> GetAwaiter()
        {
            return _awaiter.Value;
        }

        public void Cancel()
        {
            _cts.Cancel();
        }

        protected override void OnDisposing()
        {
            _cts.Dispose();
            // Checking IsValueCreated avoids creating an awaiter only to dispose it.
            if (_awaiter.IsValueCreated)
            {
                _awaiter.Value.Dispose();
            }
            base.OnDisposing();
        }
    }
}
