using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// An asynchronous code activity whose work is a task. ExecuteAsync returns the callback that
    /// runs on the workflow thread with the end context; cancelling the activity cancels the token.
    /// </summary>
    public abstract class AsyncTaskCodeActivity : AsyncCodeActivity
    {
        private readonly AsyncTaskCodeActivityImplementation _impl = new AsyncTaskCodeActivityImplementation();

        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state) =>
            _impl.BeginExecute(context, ExecuteAsync, callback, state);

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result) => _impl.EndExecute(context, result);

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            _impl.Cancel();
            base.Cancel(context);
        }
    }
}
