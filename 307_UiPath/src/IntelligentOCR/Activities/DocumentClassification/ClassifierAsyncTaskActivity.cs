using System;
using System.Activities;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    /// <summary>
    /// Base class for an external classifier. Implement the abstract method <see cref="ExecuteAsync"/> to provide your own document
    /// classification mechanism.
    /// </summary>
    public abstract class ClassifierAsyncTaskActivity : ClassifierAsyncCodeActivity, IDisposable
    {
        /// <summary>
        /// Guards Dispose so the shared implementation is disposed at most once.
        /// </summary>
        private bool _disposed;
        private readonly AsyncTaskCodeActivityImplementation _impl = new AsyncTaskCodeActivityImplementation();

        /// <summary>
        /// Classify the document using the underlying provider
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        /// <returns>The callback that sets the activity outputs.</returns>
        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        /// <summary>
        /// Begins the operation.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        /// <param name="callback">The method called when the operation is complete.</param>
        /// <param name="state">State information for this invocation.</param>
        /// <returns>
        /// An <see cref="T:System.IAsyncResult"/> that represents the result of the asynchronous operation.
        /// </returns>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state) => _impl.BeginExecute(context, ExecuteAsync, callback, state);

        /// <summary>
        /// Ends the operation.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        /// <param name="result">An object that represents the result.</param>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result) => _impl.EndExecute(context, result);

        /// <summary>
        /// Cancels an instance of a running activity.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        protected override void Cancel(AsyncCodeActivityContext context)
        {
            // The pending task is cancelled before the base marks the activity as cancelled.
            _impl.Cancel();
            base.Cancel(context);
        }

        /// <summary>
        /// The disposing flag is ignored; the implementation is released on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _impl.Dispose();
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
