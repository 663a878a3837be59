using System;

namespace UiPath.Scheduler.Core
{
    /// <summary>
    /// Class representing an asynchronous result without any returned object 
    /// </summary>
    public class AsyncResult
    {
        public static AsyncResult Ok { get; } = new AsyncResult();
        public static AsyncResult Canceled { get; } = new AsyncResult(null, true);

        public AsyncResult(Exception exception = null, bool isCanceled = false)
        {
            Exception = exception;
            // An OperationCanceledException marks the result canceled rather than faulted, so
            // IsFaulted and IsCompletedSuccessfully are both false for it.
            IsCanceled = isCanceled || exception is OperationCanceledException;
        }

        /// <summary>
        /// Exception associated with this response
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// True if certain error conditions prevent the request to be completed
        /// </summary>
        public bool IsCanceled { get; }

        /// <summary>
        /// True if the request was successfully completed
        /// </summary>
        public virtual bool IsCompletedSuccessfully => !IsCanceled && Exception == null;

        /// <summary>
        /// True if the request could not be completed, eg: errors, exceptions, etc.
        /// </summary>
        public bool IsFaulted => !IsCanceled && Exception != null;
    }

    /// <inheritdoc />
    /// <summary>
    /// Class representing an asynchronous result with a returned object
    /// </summary>
    public class AsyncResult<T> : AsyncResult
    {
        /// <summary>
        /// Hides the base singletons so that AsyncResult&lt;T&gt;.Ok is typed; its Result is
        /// default(T).
        /// </summary>
        public static new AsyncResult<T> Ok { get; } = new AsyncResult<T>();
        public static new AsyncResult<T> Canceled { get; } = new AsyncResult<T>(null, true);

        public AsyncResult(Exception exception = null, bool isCanceled = false) : base(exception, isCanceled)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, so a result-carrying instance is never canceled
        /// and has no exception.
        /// </summary>
        public AsyncResult(T result) : this()
        {
            Result = result;
        }

        /// <summary>
        /// The result provided by the request
        /// </summary>
        public T Result { get; }
    }
}
