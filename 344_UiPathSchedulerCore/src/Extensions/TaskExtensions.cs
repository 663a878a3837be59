using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.Extensions
{
    /// <summary>
    /// Awaits a task without letting its failure escape: the outcome comes back as a value.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// True when the task completed; false when it was canceled.
        /// </summary>
        public static async Task<bool> TryCompleteAsync(this Task task, CancellationToken ct = default)
        {
            try
            {
                await task;
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        public static async Task<AsyncResult> TryInvokeAsync(this Task task, CancellationToken ct = default)
        {
            try
            {
                await task;
                return AsyncResult.Ok;
            }
            catch (Exception exc)
            {
                return new AsyncResult(exc, ct.IsCancellationRequested);
            }
        }

        public static async Task<AsyncResult<T>> TryInvokeAsync<T>(this Task<T> task, CancellationToken ct = default)
        {
            try
            {
                return new AsyncResult<T>(await task);
            }
            catch (Exception exc)
            {
                return new AsyncResult<T>(exc, ct.IsCancellationRequested);
            }
        }
    }
}
