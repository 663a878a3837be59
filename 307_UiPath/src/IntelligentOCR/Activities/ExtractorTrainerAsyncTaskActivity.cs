/*
 * Bridges a Task-returning ExecuteAsync to the workflow runtime's Begin/End asynchronous pattern
 * for trainable extractors, delegating start, completion and cancellation to one
 * AsyncTaskCodeActivityImplementation per instance.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities
{
    public abstract class ExtractorTrainerAsyncTaskActivity : TrainableExtractorAsyncCodeActivity, IDisposable
    {
        private bool _disposed;
        private readonly AsyncTaskCodeActivityImplementation _impl = new AsyncTaskCodeActivityImplementation();

        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            return _impl.BeginExecute(context, ExecuteAsync, callback, state);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            _impl.EndExecute(context, result);
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            // Cancels the running task through the implementation before letting the base class
            // handle cancellation.
            _impl.Cancel();
            base.Cancel(context);
        }

        protected virtual void Dispose(bool disposing)
        {   
            // The flag makes repeated Dispose calls no-ops, so the implementation is disposed only
            // once.
            if (!_disposed)
            {
                _impl.Dispose();
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
