using System;
using System.Activities;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.MobileAutomation.Activities.Attributes;
using UiPath.MobileAutomation.Activities.Extensions;
using UiPath.MobileAutomation.Activities.Runtime;
using UiPath.MobileAutomation.Properties;
using UiPath.MobileAutomation.Telemetry;

namespace UiPath.MobileAutomation.Activities
{
    /// <summary>
    /// A mobile step: it waits DelayBefore, does its work on the device, waits DelayAfter, and tracks the
    /// operation with the connection's telemetry. Delays are in seconds.
    /// </summary>
    public abstract class BaseActivityWithDelays : AsyncCodeActivity
    {
        protected BaseActivityWithDelays(IServiceResolver serviceResolver)
        {
            ServiceResolver = serviceResolver;
        }

        protected IServiceResolver ServiceResolver { get; }

        [LocalizedCategory(nameof(UiPath_MobileAutomation.CategoryCommon))]
        [DefaultValue(null)]
        public InArgument<double> DelayBefore { get; set; }

        [LocalizedCategory(nameof(UiPath_MobileAutomation.CategoryCommon))]
        [DefaultValue(null)]
        public InArgument<double> DelayAfter { get; set; }

        /// <summary>
        /// The step's work on the device. It runs after BeginExecute has returned, so it reads no
        /// argument: what it needs comes from the runtime context.
        /// </summary>
        protected abstract Task ExecuteAsync(IRuntimeContext runtimeContext, CancellationToken cancellationToken);

        protected virtual IRuntimeContext GetRuntimeContext(AsyncCodeActivityContext context)
        {
            return new RuntimeContext
            {
                DelayBefore = DelayBefore.GetAsMilliseconds(context),
                DelayAfter = DelayAfter.GetAsMilliseconds(context),
                DeviceService = MobileDeviceConnection.GetSessionData(context),
                TelemetryService = MobileDeviceConnection.GetTelemetryService(context)
            };
        }

        protected virtual OperationData<RuntimeData> GetTrackingOperationData(AsyncCodeActivityContext context)
        {
            return new OperationData<RuntimeData>("Mbl." + GetType().Name)
                .FromRuntime()
                .WithConnection(MobileDeviceConnection.GetConnectionModel(context));
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var runtimeContext = GetRuntimeContext(context);
            var operation = GetTrackingOperationData(context);
            var tokenSource = new CancellationTokenSource();
            context.UserState = tokenSource;

            var completion = new TaskCompletionSource<object>(state);
            RunAsync(runtimeContext, operation, tokenSource.Token).ContinueWith(run =>
            {
                if (run.IsFaulted)
                {
                    completion.TrySetException(run.Exception.InnerExceptions);
                }
                else if (run.IsCanceled)
                {
                    completion.TrySetCanceled();
                }
                else
                {
                    completion.TrySetResult(null);
                }

                callback?.Invoke(completion.Task);
            }, TaskScheduler.Default);

            return completion.Task;
        }

        private async Task RunAsync(IRuntimeContext runtimeContext, OperationData<RuntimeData> operation, CancellationToken cancellationToken)
        {
            await Task.Delay(runtimeContext.DelayBefore, cancellationToken).ConfigureAwait(false);
            await ExecuteAsync(runtimeContext, cancellationToken).ConfigureAwait(false);
            runtimeContext.TelemetryService?.TrackOperation(operation);
            await Task.Delay(runtimeContext.DelayAfter, cancellationToken).ConfigureAwait(false);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            (context.UserState as CancellationTokenSource)?.Dispose();
            var run = (Task)result;
            if (run.IsCanceled)
            {
                context.MarkCanceled();
            }
            else if (run.IsFaulted)
            {
                ExceptionDispatchInfo.Capture(run.Exception.InnerException).Throw();
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            (context.UserState as CancellationTokenSource)?.Cancel();
        }
    }
}
