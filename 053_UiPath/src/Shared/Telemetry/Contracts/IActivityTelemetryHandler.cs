/*
 * Activity telemetry. It names events, builds execution operations, gives access to the runtime
 * telemetry service and pre-processes exception data.
 */
using System.Activities;

namespace UiPath.Shared.Telemetry.Contracts
{
    internal interface IActivityTelemetryHandler
    {
        string Package { get; }

        string Version { get; }

        string GetActivityEventName(Activity activity);

        /// <summary>
        /// eventName defaults to null when not given.
        /// </summary>
        ExecutionOperation CreateExecutionOperation(Activity activity, ActivityContext context, string eventName = null);

        ITelemetryService GetRuntimeTelemetryService();

        void PreProcessException(ActivityExceptionData exceptionData);
    }
}
