/*
 * Runs an asynchronous setup step and then schedules a child body that receives the step's result.
 * BeginExecute starts ExecuteAsync and bridges it to the begin/end pattern through a
 * TaskCompletionSource. EndExecute passes the result to SetResult, stores it in the context
 * properties under the ContextItemName key and schedules Body with it as the argument. Faults from
 * either stage are rethrown unless ContinueOnError is true.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using UiPath.Core.Activities.Properties;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    /// <summary>
    /// Base class for scope type activities.
    /// </summary>
    public abstract class ScopeActivity : AsyncNativeActivity, IContainerActivity, IDesignInfo
    {
        protected bool IsDebugMode;

        [Browsable(false)]
        public ActivityAction<object> Body { get; set; }

        [DefaultValue(null)]
        [Browsable(false)]
        public string InformativeScreenshot { get; set; }

        public ScopeActivity()
        {
            // The body's argument is named with the same ContextItemName resource that EndExecute
            // uses as the property key for the result.
            this.Body = new ActivityAction<object>()
            {
                Argument = new DelegateInArgument<object>(Resources.ContextItemName),
                Handler = new Sequence()
                {
                    DisplayName = "Do"
                }
            };
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            // Passing state to the TaskCompletionSource lets the returned IAsyncResult carry it
            // back to the runtime. The token source is stored in CancellationToken so OnFaulted
            // can check it later.
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>(state);
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken.Set(context, cts);
            // Unwrap completes tcs from ExecuteAsync's outcome and then invokes callback, which
            // leads the runtime to call EndExecute. A cancelled cts marks tcs as cancelled.
            this.ExecuteAsync(context).Unwrap(tcs, callback, cts);
            return tcs.Task;
        }

        protected abstract Task<object> ExecuteAsync(NativeActivityContext context);

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            Task<object> task = (Task<object>)result;
            try
            {
                if (task.IsFaulted)
                {
                    // Rethrowing the inner exception lets the catch blocks below see the real
                    // error instead of an AggregateException.
                    throw task.Exception.InnerException;
                }
                if (context.IsCancellationRequested)
                {
                    context.MarkCanceled();
                }
                else
                {
                    SetResult(context, task.Result);
                    // The value is removed first so that Add does not fail when a value already
                    // sits under the same key.
                    context.Properties.Remove(Resources.ContextItemName);
                    context.Properties.Add(Resources.ContextItemName, task.Result);
                    if (!context.IsCancellationRequested && task.IsCompleted && this.Body != null && this.Body.Handler != null)
                    {
                        // Body runs only when it has a handler, and any fault it raises goes to
                        // OnFaulted.
                        context.ScheduleAction<object>(this.Body, task.Result, this.OnCompleted, this.OnFaulted);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch
            {
                // Errors from ExecuteAsync or SetResult end the activity quietly when
                // ContinueOnError is true.
                if (!this.ContinueOnError.Get(context))
                {
                    throw;
                }
            }
        }

        protected virtual void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
        }

        private void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            // A body fault is rethrown unless cancellation was requested or ContinueOnError is
            // true. In those two cases the remaining children are cancelled and the fault is
            // marked handled.
            if (!CancellationToken.Get(faultContext).IsCancellationRequested && !this.ContinueOnError.Get(faultContext))
            {
                throw propagatedException;
            }
            faultContext.CancelChildren();
            faultContext.HandleFault();
        }

        protected abstract void SetResult(NativeActivityContext context, object result);
    }
}
