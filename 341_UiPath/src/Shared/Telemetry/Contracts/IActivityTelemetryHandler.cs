/*
 * Two telemetry contracts: a handler that names activity events, builds execution operations,
 * preprocesses exception data and exposes a runtime service, and the service itself, which reports
 * whether it is enabled and tracks events and operations.
 */
using System.Activities;
using TelemetryClient.Contracts;

namespace UiPath.Shared.Telemetry.Contracts;

internal interface IActivityTelemetryHandler
{
    string Package { get; }

    string Version { get; }

    string GetActivityEventName(Activity activity);
    ExecutionOperation CreateExecutionOperation(Activity activity, ActivityContext context, string eventName = null);

    ITelemetryService GetRuntimeTelemetryService();

    void PreProcessException(ActivityExceptionData exceptionData);
}

internal interface ITelemetryService
{
    bool IsEnabled { get; }

    /// <summary>
    /// Tracking an event returns nothing, while tracking an operation returns an IOperation handle.
    /// </summary>
    void Track(BasicEvent basicEvent);

    IOperation Track(BasicOperation basicOperation);

    void TrackEvent<T>(T data, string name = null);

    IOperation TrackOperation<T>(T data, string name = null);

    IOperation TrackExecutionOperation(ExecutionOperation data);
}
