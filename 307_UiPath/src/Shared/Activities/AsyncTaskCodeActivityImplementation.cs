using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Runs a code activity's task-based work through the Begin/End pattern of AsyncCodeActivity:
    /// the work returns the callback that runs on the workflow thread with the end context, and
    /// cancelling the activity cancels the work's token.
    /// </summary>
    public class AsyncTaskCodeActivityImplementation : IDisposable
    {
        private CancellationTokenSource _cancellation;

        public IAsyncResult BeginExecute(AsyncCodeActivityContext context,
            Func<AsyncCodeActivityContext, CancellationToken, Task<Action<AsyncCodeActivityContext>>> execute,
            AsyncCallback callback, object state)
        {
            var cancellation = new CancellationTokenSource();
            _cancellation = cancellation;
            context.UserState = cancellation;

            var completion = new TaskCompletionSource<Action<AsyncCodeActivityContext>>(state);
            Task<Action<AsyncCodeActivityContext>> work;
            try
            {
                work = execute(context, cancellation.Token);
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
            }, TaskScheduler.Default);
            return completion.Task;
        }

        public void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<Action<AsyncCodeActivityContext>>)result;
            var cancellation = context.UserState as CancellationTokenSource;
            if (ReferenceEquals(_cancellation, cancellation))
            {
                _cancellation = null;
            }
            cancellation?.Dispose();

            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }

            // Rethrows the work's own exception, not the aggregate.
            task.GetAwaiter().GetResult()?.Invoke(context);
        }

        public void Cancel()
        {
            try
            {
                _cancellation?.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // The work has already ended.
            }
        }

        public void Dispose()
        {
            _cancellation?.Dispose();
            _cancellation = null;
        }
    }
}
