/*
 * Runs a task factory at most once and reports completion through a Completed event that can be
 * raised across application domains. Start calls the factory with the stored token, turns a
 * synchronous throw into a faulted task, and attaches a continuation that raises Completed when
 * the task ends. IsCompleted and GetResult read that task, so Start must run before them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Shared.Events;
using UiPath.Shared.Threading;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class AppDomainAwaiter<R> : MarshalByRefServiceBase, INotifyCompletionEvent
    {
        private readonly Func<CancellationToken, Task<R>> _taskFactory;
        private readonly CancellationToken _ct;
        private int _started;
        private Task<R> _task;

        public AppDomainAwaiter(Func<CancellationToken, Task<R>> taskFactory, CancellationToken ct)
        {
            _taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
            _ct = ct;
        }

        public void Start()
        {
            // Only the call that raises the counter to 1 creates the task, and a repeated or
            // concurrent call sees 2 or more and does nothing.
            if (Interlocked.Increment(ref _started) == 1)
            {
                try
                {
                    _task = _taskFactory(_ct);
                }
                catch (Exception e)
                {
                    // A factory that throws still yields a task, so the continuation and GetResult
                    // behave as they would for a task that fails later.
                    _task = Task.FromException<R>(e);
                }
                _task.ContinueWith(_ => Completed?.SafeInvoke(this));
            }
        }

        public event EventHandler Completed;

        public bool IsCompleted
        {
            get
            {
                return _task.IsCompleted;
            }
        }

        public R GetResult()
        {
            return _task.GetResult();
        }
    }
}
