using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Shared
{
    /// <summary>
    /// Runs queued work one item at a time, in the order it was queued, off the caller's thread.
    /// <see cref="Cancel"/> drops the work queued so far that has not started (its tasks end as
    /// cancelled); work queued afterwards runs as usual.
    /// </summary>
    public class ProducerConsumerPair
    {
        private readonly object _lock = new object();
        private Task _tail = Task.CompletedTask;
        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        /// <summary>Queues the action without waiting for it; its failure is traced.</summary>
        public void NotifyProducer(Action<CancellationToken> action)
        {
            Enqueue(token =>
            {
                action(token);
                return true;
            }).ContinueWith(t => System.Diagnostics.Trace.TraceError(t.Exception?.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Queues the function; the task gives its result once it has run.</summary>
        public Task<T> Execute<T>(Func<CancellationToken, T> func) => Enqueue(func);

        public void Cancel()
        {
            lock (_lock)
            {
                _cancellation.Cancel();
                _cancellation = new CancellationTokenSource();
            }
        }

        private Task<T> Enqueue<T>(Func<CancellationToken, T> func)
        {
            lock (_lock)
            {
                var token = _cancellation.Token;
                var task = _tail.ContinueWith(_ =>
                {
                    token.ThrowIfCancellationRequested();
                    return func(token);
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                _tail = task;
                return task;
            }
        }
    }
}
