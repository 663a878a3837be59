using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Extensions methods for tasks
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Provides a continuation for a Task that will produce a result
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="first"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        public static Task<T2> Then<T1, T2>(this Task<T1> first, Func<T1, T2> next)
        {
            // Both arguments are checked up front, so the failure surfaces at the call site rather
            // than inside the continuation.
            if (first == null)
                throw new ArgumentNullException("First Task");
            if (next == null)
                throw new ArgumentNullException("Next Task");

            var tcs = new TaskCompletionSource<T2>();
            first.ContinueWith(t =>
            {
                // Only the first inner exception is forwarded; any others are dropped.
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerException);
                else if (t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    try
                    {
                        // next runs only after success. If it throws, the returned task faults
                        // with that exception.
                        var result = next(t.Result);
                        tcs.TrySetResult(result);
                    }
                    catch (Exception exc) { tcs.TrySetException(exc); }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Creates a continuation that executes when the target task completes.
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="first"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        public static Task Then<T1>(this Task<T1> first, Action<T1> next)
        {
            if (first == null)
                throw new ArgumentNullException("First Task");
            if (next == null)
                throw new ArgumentNullException("Next Task");

            // There is no result type, so the task completes with a null object.
            var tcs = new TaskCompletionSource<object>();
            first.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerException);
                else if (t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    try
                    {
                        next(t.Result);
                        tcs.TrySetResult(null);
                    }
                    catch (Exception exc) { tcs.TrySetException(exc); }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Unwraps task start from the ContinueWith method
        /// </summary>
        /// <remarks>
        /// When Task.ContinueWith (and some other methods) are given an asynchronous delegate (either a newer C# lambda with the async modifier, or a method that returns a Task), they behave somewhat unexpectedly.
        /// They will return Task<Task>, and these Task<Task> are inconvenient to deal with. In particular, all exceptions go to the outer task, and the “inner” task result/exception is thrown away.
        /// <url>https://devblogs.microsoft.com/pfxteam/task-continuewith-and-task-unwrap/</url>
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="task"></param>
        /// <param name="tcs">Use a TaskCompletionSource if the task is created with  «await»</param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Task Unwrap<T>(this Task<T> task, TaskCompletionSource<T> tcs , AsyncCallback callback = null, CancellationTokenSource cts = null)
        {
            // Returns the continuation, not tcs; callers observe tcs.Task. A cancellation
            // requested through cts wins even over a successful task.
            return task.ContinueWith(t => {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if ((cts != null && cts.IsCancellationRequested) || t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(t.Result);

                // The callback fires after tcs is settled and receives tcs.Task, as the APM
                // pattern expects.
                if (callback != null)
                    callback(tcs.Task);
            });
        }

        /// <summary>
        /// Converts a task to a begin/end APM async operation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="task"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static Task ToApm<T>(this Task<T> task, AsyncCallback callback, object state, CancellationTokenSource cts)
        {
            // The state is stored as AsyncState, so the returned task can serve as the
            // IAsyncResult carrying it.
            var tcs = new TaskCompletionSource<T>(state);
            task.ContinueWith(t => {
                // cts is dereferenced here, so it must not be null.
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if (cts.IsCancellationRequested || t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(t.Result);

                if (callback != null)
                    callback(tcs.Task);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Converts a task to a begin/end APM async operation
        /// </summary>
        /// <param name="task"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static Task ToApm(this Task task, AsyncCallback callback, object state, CancellationTokenSource cts)
        {
            var tcs = new TaskCompletionSource<bool>(state);
            task.ContinueWith(t => {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if (cts.IsCancellationRequested || t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.SetResult(true);

                if (callback != null)
                    callback(tcs.Task);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Observes the task for exceptions and throws an exception if necessary.
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static void ThrowIfNeeded(this Task task, bool suppresThrowException = true)
        {
            // Canceled tasks return without logging or throwing.
            if (task.Exception != null)
            {
                if (task.IsCanceled)
                {
                    return;
                }
                Exception ex = task.Exception;

                // A single inner exception is unwrapped so the caller gets the real exception type
                // instead of an AggregateException.
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    ex = task.Exception.InnerExceptions[0];
                }

                System.Diagnostics.Trace.TraceError(ex.ToString());

                // By default the exception is only traced, not thrown.
                if (suppresThrowException)
                {
                    return;
                }
                throw ex;
            }
        }

        /// <summary>
        /// Extracts the return value from a <see cref="Task{TResult}"/> that is already known to be successfully completed.
        /// </summary>
        /// <typeparam name="T">The asynchronous method return type.</typeparam>
        /// <param name="task">The task.</param>
        /// <returns>the task result if the task is run to complete, otherwise the default value of the task result</returns>
        public static T ReturnResultOrDefault<T>(this Task<T> task)
        {
            // Faulted, canceled or unfinished tasks give default(T) without blocking.
            return task.Status == TaskStatus.RanToCompletion ? task.Result : default(T);
        }

        /// <summary>
        /// Unwraps task start from the ContinueWith method
        /// </summary>
        /// <remarks>
        /// When Task.ContinueWith (and some other methods) are given an asynchronous delegate (either a newer C# lambda with the async modifier, or a method that returns a Task), they behave somewhat unexpectedly.
        /// They will return Task<Task>, and these Task<Task> are inconvenient to deal with. In particular, all exceptions go to the outer task, and the “inner” task result/exception is thrown away.
        /// <url>https://devblogs.microsoft.com/pfxteam/task-continuewith-and-task-unwrap/</url>
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="task"></param>
        /// <param name="tcs">Use a TaskCompletionSource if the task is created with  «await»</param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Task Unwrap<T>(this Task task, TaskCompletionSource<T> tcs, AsyncCallback callback = null, CancellationTokenSource cts = null)
        {
            // Only failure and cancellation complete tcs here; the callback is invoked in every
            // case.
            return task.ContinueWith(t => {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if ((cts != null && cts.IsCancellationRequested) || t.IsCanceled)
                    tcs.TrySetCanceled();

                if (callback != null)
                    callback(tcs.Task);
            });
        }
    }
}
