/*
 * Adapts a Task-based trainer method to the workflow runtime's Begin/End asynchronous pattern by
 * handing all the work to one shared implementation object. BeginExecute passes the abstract
 * ExecuteAsync to that object, EndExecute completes the call through it, and Cancel signals it
 * before the base cancellation runs.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities.Training
{
    /// <summary>
    /// Base class implementation for Classifier trainers:
    /// - override the ExecuteAsync method to implement the trainer logic
    /// </summary>
    public abstract class ClassifierTrainerAsyncTaskActivity : TrainableClassifierAsyncCodeActivity, IDisposable
    {
        private bool _disposed;
        private readonly AsyncTaskCodeActivityImplementation _impl = new AsyncTaskCodeActivityImplementation();

        /// <summary>
        /// Subclasses return a callback that takes a context; the keyword trainer, for example,
        /// sets LearningData in it.
        /// </summary>
        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context,
            CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback,
            object state)
        {
            return _impl.BeginExecute(context, ExecuteAsync, callback, state);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            _impl.EndExecute(context, result);
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            _impl.Cancel();
            base.Cancel(context);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release the implementation object only once.
            if (!_disposed)
            {
                _impl.Dispose();
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
