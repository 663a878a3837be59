/*
 * Adapts the begin/end asynchronous activity pattern to a single Task-returning ExecuteAsync that
 * derived extractor activities implement. Begin, end and cancel calls are forwarded to one
 * AsyncTaskCodeActivityImplementation that the activity owns. Cancellation reaches that
 * implementation before the base class handles it.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    public abstract class ExtractorAsyncTaskActivity : ExtractorAsyncCodeActivity, IDisposable
    {
        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);
        
        private bool _disposed;
        private readonly AsyncTaskCodeActivityImplementation _impl = new AsyncTaskCodeActivityImplementation();

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Passes ExecuteAsync to the implementation, which runs it for this activity call.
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
            // Guarded by _disposed, so repeated Dispose calls release the implementation only
            // once.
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
