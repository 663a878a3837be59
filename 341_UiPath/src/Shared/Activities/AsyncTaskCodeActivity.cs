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
        protected internal abstract Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var cancellation = new CancellationTokenSource();
            context.UserState = cancellation;
            var completion = new TaskCompletionSource<Action<AsyncCodeActivityContext>>(state);
            Task<Action<AsyncCodeActivityContext>> work;
            try
            {
                work = ExecuteAsync(context, cancellation.Token);
            }
            catch (Exception e)
            {
                work = Task.FromException<Action<AsyncCodeActivityContext>>(e);
            }

            work.ContinueWith(t =>
            {
                if (t.IsFaulted) completion.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.TrySetCanceled();
                else completion.TrySetResult(t.Result);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<Action<AsyncCodeActivityContext>>)result;
            (context.UserState as CancellationTokenSource)?.Dispose();
            if (task.IsCanceled)
            {
                context.MarkCanceled();
                return;
            }

            // Rethrows the activity's own exception, not the aggregate.
            task.GetAwaiter().GetResult()?.Invoke(context);
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            (context.UserState as CancellationTokenSource)?.Cancel();
            base.Cancel(context);
        }
    }
}
