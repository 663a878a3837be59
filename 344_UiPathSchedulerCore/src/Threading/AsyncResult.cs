/*
 * Reports how an asynchronous operation ended without throwing: successful, canceled or faulted
 * with an exception, the generic form also carrying a result. Ok and Canceled are shared
 * instances.
 */
using System;

namespace UiPath.Scheduler.Core.Threading
{
    public class AsyncResult
    {
        public static AsyncResult Ok { get; } = new AsyncResult(null, false);
        public static AsyncResult Canceled { get; } = new AsyncResult(null, true);

        public AsyncResult(Exception exception = null, bool isCanceled = false)
        {
            Exception = exception;
            // An OperationCanceledException, including TaskCanceledException, counts as
            // cancellation, so IsFaulted stays false for it.
            IsCanceled = isCanceled || exception is OperationCanceledException;
        }

        public Exception Exception { get; }
        public bool IsCanceled { get; }

        public virtual bool IsCompletedSuccessfully => !IsCanceled && Exception == null;
        public bool IsFaulted => !IsCanceled && Exception != null;
    }

    public class AsyncResult<T> : AsyncResult
    {
        public static new AsyncResult<T> Ok { get; } = new AsyncResult<T>(null, false);
        public static new AsyncResult<T> Canceled { get; } = new AsyncResult<T>(null, true);

        public AsyncResult(Exception exception = null, bool isCanceled = false) : base(exception, isCanceled)
        {
        }

        /// <summary>
        /// A result-bearing instance has no exception and is not canceled, so it reports success.
        /// </summary>
        public AsyncResult(T result)
        {
            Result = result;
        }

        public T Result { get; }
    }
}
