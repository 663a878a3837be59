/*
 * Awaits a task for at most a given time by racing it against a delay bound to the cancellation
 * token. The awaited task is not cancelled when time runs out.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Executor.Debugger.Client.Utils
{
    public static class TaskExtensions
    {
        public static async Task<TResult> WaitWithTimeoutAsync<TResult>(this Task<TResult> task, int timeoutInMillisecond, CancellationToken cancellationToken = default)
        {
            var amongFinishedTask = await Task.WhenAny(task, Task.Delay(timeoutInMillisecond, cancellationToken)).ConfigureAwait(false);
            // Canceled covers both the token cancelling the delay and the awaited task itself
            // being cancelled.
            if(amongFinishedTask.Status == TaskStatus.Canceled)
                throw new OperationCanceledException();

            if(amongFinishedTask != task)
                throw new TimeoutException();

            // The task has finished here; if it faulted, Result throws an AggregateException
            // wrapping its error.
            return task.Result;
        }

        public static async Task<(TResult Result, bool IsTimeout)> TryWaitWithTimeoutAsync<TResult>(this Task<TResult> task, int timeoutInMillisecond, CancellationToken cancellationToken = default)
        {
            var amongFinishedTask = await Task.WhenAny(task, Task.Delay(timeoutInMillisecond, cancellationToken)).ConfigureAwait(false);
            if(amongFinishedTask.Status == TaskStatus.Canceled)
                throw new OperationCanceledException();

            // On timeout the try variant returns the default value with IsTimeout true instead of
            // throwing.
            if(amongFinishedTask != task)
                return (default, true);

            return (task.Result, false);
        }
    }
}
