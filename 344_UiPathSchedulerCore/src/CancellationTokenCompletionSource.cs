/*
 * Exposes a task that never completes normally and becomes canceled when the given token is
 * canceled, or is already canceled if the token was canceled at construction; Dispose drops the
 * token registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core
{
    public class CancellationTokenCompletionSource<T> : IDisposable
    {
        public CancellationTokenCompletionSource(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                Task = System.Threading.Tasks.Task.FromCanceled<T>(ct);
                return;
            }

            // Continuations of awaiters run asynchronously, off the thread that cancels the token.
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _ctRegistration = ct.Register(() => tcs.TrySetCanceled(ct));
            Task = tcs.Task;
        }

        public Task<T> Task { get; }

        public void Dispose()
        {
            _ctRegistration?.Dispose();
        }

        private readonly IDisposable _ctRegistration;
    }
}
