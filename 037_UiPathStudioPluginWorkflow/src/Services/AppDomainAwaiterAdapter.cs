/*
 * Adapts an AppDomainAwaiter to the compiler's awaiter pattern through INotifyCompletion. The
 * constructor subscribes to Completed and then starts the task. OnCompleted either runs the
 * continuation at once when the task is already done or stores it for the Completed handler to
 * run. One lock orders these two paths.
 */
using System;
using System.Runtime.CompilerServices;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class AppDomainAwaiterAdapter<R> : MarshalByRefServiceBase, IAppDomainAwaiter<R>, INotifyCompletion
    {
        private readonly object _lockObject;
        private AppDomainAwaiter<R> _appDomainAwaiter;
        private Action _continuation;

        public AppDomainAwaiterAdapter(AppDomainAwaiter<R> appDomainAwaiter)
        {
            _lockObject = new object();
            _appDomainAwaiter = appDomainAwaiter ?? throw new ArgumentNullException(nameof(appDomainAwaiter));
            // Subscribing before Start means a completion that happens during Start is not missed.
            _appDomainAwaiter.Completed += AppDomainAwaiter_Completed;
            _appDomainAwaiter.Start();
        }

        public bool IsCompleted
        {
            get
            {
                return _appDomainAwaiter.IsCompleted;
            }
        }

        public R GetResult()
        {
            return _appDomainAwaiter.GetResult();
        }

        public void OnCompleted(Action continuation)
        {
            lock (_lockObject)
            {
                // Because the check and the store happen under the lock, a task that finishes in
                // between makes the handler wait and then find the continuation already set.
                if (IsCompleted)
                {
                    continuation?.Invoke();
                    return;
                }
                _continuation = continuation;
            }
        }

        private void AppDomainAwaiter_Completed(object sender, EventArgs e)
        {
            lock (_lockObject)
            {
                // After disposal the awaiter and the continuation are both null, so the handler
                // neither unsubscribes nor runs anything.
                if (_appDomainAwaiter != null)
                {
                    _appDomainAwaiter.Completed -= AppDomainAwaiter_Completed;
                }
                _continuation?.Invoke();
            }
        }

        protected override void OnDisposing()
        {
            lock (_lockObject)
            {
                _appDomainAwaiter.Completed -= AppDomainAwaiter_Completed;
                _appDomainAwaiter = null;
                _continuation = null;
                base.OnDisposing();
            }
        }
    }
}
