/*
 * Exposes a task that is canceled when the given token is canceled and otherwise stays pending, as
 * nothing else completes it. An already-canceled token yields a canceled task at once without
 * registering, and Dispose drops the registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Threading
{
    public class CancellationTokenCompletionSource<T> : IDisposable
    {
        private readonly IDisposable _ctRegistration;

        public CancellationTokenCompletionSource(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                Task = System.Threading.Tasks.Task.FromCanceled<T>(ct);
            }
            else
            {
                var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                _ctRegistration = ct.Register(() => tcs.TrySetCanceled(ct), useSynchronizationContext: false);
                Task = tcs.Task;
            }
        }

        public Task<T> Task { get; }

        public void Dispose()
        {
            _ctRegistration?.Dispose();
        }
    }
}
