using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace UiPath.Shared.Threading
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting for it; a failure goes to onError, or is traced when
        /// none is given, so it is never left unobserved.
        /// </summary>
        public static void DoNotAwait(this Task task, Action<Exception> onError = null)
        {
            task?.ContinueWith(
                t => (onError ?? (e => Trace.TraceError(e.ToString())))(t.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Waits for the task and gives its result; its failure is thrown as it is (not wrapped).</summary>
        public static TResult GetResult<TResult>(this Task<TResult> task) => task.GetAwaiter().GetResult();
    }
}
