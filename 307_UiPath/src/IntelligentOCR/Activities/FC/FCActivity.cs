/*
 * Base class for the engine-backed activities. It fetches the engine that the enclosing Scope
 * exposes through the data context, runs the subclass's ExecuteAsync task, and bridges that task
 * to the runtime's BeginExecute/EndExecute pattern. Subclasses only build the task and store its
 * result in SetResult.
 */
using System.Activities;
using System;
using UiPath.IntelligentOCR.FC;
using System.Threading.Tasks;
using System.Threading;
using UiPath.Shared.Activities;

namespace UiPath.IntelligentOCR.Activities.FC
{
    public abstract class FCActivity<T> : AsyncCodeActivity
    {
        protected abstract Task<T> ExecuteAsync(AsyncCodeActivityContext context, FCInstance instance, CancellationToken ct);
        protected abstract void SetResult(AsyncCodeActivityContext context, T result);

        protected FCActivity()
        {
            // Reports a validation error when the activity is not placed inside a Scope, because
            // the engine lookup depends on that parent.
            Constraints.Add(ActivityConstraints.HasParentType<FCActivity<T>, Scope>(string.Format(Properties.UiPath_IntelligentOCR_Activities.ValidateParentError, typeof(Scope).Name)));
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Scope names its body's delegate argument with this tag, so the engine is visible as
            // a data-context property of that name.
            var instance = context.DataContext.GetProperties()[Scope.FlexiCaptureScopePropertyTag].GetValue(context.DataContext) as FCInstance;
            var task = ExecuteAsync(context, instance, CancellationToken.None);

            // Passing state makes the returned task carry it as AsyncState, so the task can serve
            // as the IAsyncResult the runtime expects.
            var tacs = new TaskCompletionSource<T>(state);
            task.ContinueWith(
                t =>
                {
                    if (t.IsFaulted)
                    {
                        // All inner exceptions are passed on, not the AggregateException wrapper.
                        tacs.TrySetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled)
                    {
                        tacs.TrySetCanceled();
                    }
                    else
                    {
                        tacs.TrySetResult(t.Result);
                    }

                    // Tells the runtime the work is done. The runtime then calls EndExecute with
                    // this same task.
                    callback?.Invoke(tacs.Task);
                });

            return tacs.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = result as Task<T>;

            if (task.IsFaulted)
            {
                // Rethrows the first inner exception so the workflow sees the engine's own
                // exception type.
                throw task.Exception.InnerException;
            }

            // A cancel the workflow requested while the task ran also counts, and the result is
            // dropped.
            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }

            try
            {
                SetResult(context, task.Result);
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
        }
    }
}
