using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// An asynchronous code activity whose work is a task. ExecuteAsync returns the callback that
    /// writes the outputs through the end context; cancelling the activity cancels the token.
    /// </summary>
    public abstract class AsyncTaskCodeActivity<T> : AsyncCodeActivity<T>
    {
        protected abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var cancellation = new CancellationTokenSource();
            context.UserState = cancellation;
            var completion = new TaskCompletionSource<Action<AsyncCodeActivityContext>>(state);
            ExecuteAsync(context, cancellation.Token).ContinueWith(t =>
            {
                if (t.IsFaulted) completion.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.TrySetCanceled();
                else completion.TrySetResult(t.Result);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        protected override T EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<Action<AsyncCodeActivityContext>>)result;
            (context.UserState as CancellationTokenSource)?.Dispose();
            if (task.IsCanceled)
            {
                context.MarkCanceled();
                return default(T);
            }
            // Rethrows the activity's own exception, not the aggregate.
            task.GetAwaiter().GetResult()?.Invoke(context);
            return default(T);
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            (context.UserState as CancellationTokenSource)?.Cancel();
            base.Cancel(context);
        }
    }
}
