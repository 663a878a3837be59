/*
 * Container activity that creates an engine instance on a worker thread and passes it to its body
 * as a delegate argument named FlexiCaptureScopePropertyTag. It unloads the engine once the body
 * completes or faults. Child activities find the engine through the data context under that name.
 * BeginExecute starts engine creation, EndExecute stores the engine and schedules the body, and
 * OnCompleted or OnFaulted then call Close.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.FlexiCaptureSessionNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.FlexiCaptureSessionDescription))]
    public class Scope : AsyncNativeActivity
    {
        /// <summary>
        /// Hidden from the property grid. The body holds the child activities that receive the
        /// engine.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<FCInstance> Body { get; set; }

        // Holds the engine per running instance, since one Scope can run several times at once.
        private readonly Variable<FCInstance> _engineVariable = new Variable<FCInstance>();

        public Scope()
        {
            // The delegate argument's name must equal FlexiCaptureScopePropertyTag, because
            // FCActivity and ValidateDocument look the engine up by that name.
            Body = new ActivityAction<FCInstance>
            {
                Argument = new DelegateInArgument<FCInstance>(FlexiCaptureScopePropertyTag),
                Handler = new Sequence { DisplayName = Properties.UiPath_IntelligentOCR_Activities.SessionBodyName }
            };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Registered as an implementation variable so each execution gets its own slot, which
            // child activities cannot see.
            metadata.AddImplementationVariable(_engineVariable);
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var tcs = new TaskCompletionSource<FCInstance>(state);

            // Stored through the base class's CancellationToken member so OnFaulted can later
            // check whether cancellation was requested.
            var cts = new System.Threading.CancellationTokenSource();
            CancellationToken.Set(context, cts);

            ExecuteAsync(context, cts).ContinueWith(
                t =>
                {
                    if (t.IsFaulted)
                    {
                        tcs.TrySetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled || cts.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetResult(t.Result);
                    }

                    callback?.Invoke(tcs.Task);
                });

            return tcs.Task;
        }

        private Task<FCInstance> ExecuteAsync(NativeActivityContext context, CancellationTokenSource cts)
        {
            return Task.Run(() => FCInstance.Create(true, false, "<license-key>"));
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task<FCInstance>)result;

            try
            {
                if (task.IsFaulted)
                {
                    throw task.Exception.InnerException;
                }

                // On a cancel request the activity is marked cancelled and the body is not
                // scheduled.
                if (context.IsCancellationRequested)
                {
                    context.MarkCanceled();
                    return;
                }

                // The engine is kept in a variable because Close needs it after the body finishes.
                _engineVariable.Set(context, task.Result);

                if (!context.IsCancellationRequested && task.IsCompleted && Body != null && Body.Handler != null)
                {
                    // OnCompleted and OnFaulted both call Close, so the engine is unloaded whether
                    // the body succeeds or throws.
                    context.ScheduleAction(Body, task.Result, OnCompleted, OnFaulted);
                }
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
        }

        void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
        {
            Close(_engineVariable.Get(context));
        }

        void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
        {
            // Children are cancelled before Close so none of them is still running against the
            // engine when it is unloaded.
            faultContext.CancelChildren();
            Close(_engineVariable.Get(faultContext));

            // The fault is rethrown unless cancellation was requested on the source. In that case
            // it is marked handled and the scope ends without an error.
            if (!CancellationToken.Get(faultContext).IsCancellationRequested)
                throw exception;

            faultContext.HandleFault();
        }

        private void Close(FCInstance engine)
        {
            // Unload errors are only traced, so closing never replaces the body's own exception or
            // outcome.
            try
            {
                engine.Unload();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Error unloading FlexiCapture engine: {ex}");
            }
        }

        /// <summary>
        /// This shared name ties the body's delegate argument to the data-context lookup in the
        /// child activities.
        /// </summary>
        internal static string FlexiCaptureScopePropertyTag { get { return "FlexiCaptureScopeConnectionName"; } }
    }
}
