using System;
using System.Activities;
using Newtonsoft.Json;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Shared.Activities;
using UiPath.Shared.Telemetry.Contracts;

namespace UiPath.Shared.Telemetry.Services;

/// <summary>
/// Activity run telemetry through the runtime that the robot hands to the workflow: each operation is
/// sent, serialized, to the runtime's telemetry proxy once, when it ends.
/// </summary>
internal static class RuntimeTelemetryService
{
    /// <summary>
    /// The operation of this run of the activity, named <paramref name="eventName"/> or else after the
    /// activity's type; null when the workflow has no runtime telemetry.
    /// </summary>
    public static ITelemetryOperationWrapper CreateExecutionOperation(Activity activity, ActivityContext context, string eventName = null)
    {
        var proxy = context.GetExtension<IWorkflowRuntime>()?.TelemetryProxy;
        if (proxy == null)
            return null;

        var activityType = activity.GetType();
        var package = activityType.Assembly.GetName();
        var data = new ExecutionOperation(eventName ?? activityType.Name, activityType.FullName, package.Name, package.Version?.ToString());
        return new ExecutionOperationWrapper(data, proxy);
    }

    private sealed class ExecutionOperationWrapper : ITelemetryOperationWrapper
    {
        private readonly ExecutionOperation _data;
        private readonly ITelemetryProxy _proxy;
        private bool _sent;

        public ExecutionOperationWrapper(ExecutionOperation data, ITelemetryProxy proxy)
        {
            _data = data;
            _proxy = proxy;
        }

        public void Send() => End(null);

        public void SendWithException(Exception ex) => End(ex);

        public void SetCustomData(object value) => _data.CustomData = value;

        public void SetCustomDataKey(string key, object value) => _data.SetCustomDataKey(key, value);

        private void End(Exception exception)
        {
            if (_sent)
                return;
            _sent = true;
            _data.Success = exception == null;
            _data.ExceptionData = exception == null ? null : new ActivityExceptionData(exception);
            _proxy.Send(JsonConvert.SerializeObject(_data));
        }
    }
}
