/*
 * An awaitable manual-reset event built on a TaskCompletionSource: Set completes the current task
 * and releases every waiter, and the event stays signaled until Reset swaps in a fresh source.
 * Reads and swaps of the source happen under one lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.Threading
{
    public class AsyncManualResetEvent : IDisposable
    {
        private readonly object _syncRoot = new object();
        private TaskCompletionSource<bool> _tcs;

        public AsyncManualResetEvent(bool initialState = false)
        {
            // _tcs is still null here, so Reset creates the first source.
            Reset();
            if (initialState)
            {
                _tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// A completed task returns at once even if ct is already canceled; otherwise
        /// Task.WaitAsync ends only this wait on cancellation and leaves the event untouched.
        /// </summary>
        public Task WaitAsync(CancellationToken ct = default)
        {
            var task = GetCompletionTask();

            if (task.IsCompleted)
            {
                return task;
            }

            if (ct.IsCancellationRequested)
            {
                return Task.FromCanceled<bool>(ct);
            }

            return task.WaitAsync(ct);
        }

        public async Task<bool> WaitAsync(TimeSpan timeout, CancellationToken ct = default)
        {
            // The token source built from ct and timeout ends the wait on either; a cancellation
            // counts as a timeout, returning false, only when ct itself was not canceled.
            using var cts = ct.CreateTokenSource(timeout);
            try
            {
                await WaitAsync(cts.Token);
                return true;
            }
            catch (OperationCanceledException)
            {
                if (ct.IsCancellationRequested)
                {
                    throw;
                }

                return false;
            }
        }

        public void Set()
        {
            lock (_syncRoot)
            {
                _tcs.TrySetResult(true);
            }
        }

        public void Reset()
        {
            lock (_syncRoot)
            {
                // A still-pending source is kept, so Reset on an unsignaled event does nothing and
                // current waiters stay attached.
                if (_tcs is { Task.IsCompleted: false })
                {
                    return;
                }

                // Continuations run asynchronously so Set does not run awaiting code inline while
                // it holds the lock.
                _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }

        private Task<bool> GetCompletionTask()
        {
            lock (_syncRoot)
            {
                return _tcs.Task;
            }
        }

        public void Dispose()
        {
        }
    }
}
