using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.WebApiCommon.Telemetry;

/// <summary>
/// The telemetry calls of background jobs: the outcome of a call to an outside system as an event,
/// with its details as properties.
/// </summary>
public static class TmhTelemetryExtensions
{
    public const string HttpSuccessEvent = "Http.Success";
    public const string HttpFailureEvent = "Http.Failure";

    public static void HttpSuccess(this ITmhTelemetry telemetry) => telemetry.TrackEvent(HttpSuccessEvent);

    public static void HttpFailure(this ITmhTelemetry telemetry, string message, string exceptionType, string input, string metadata, object details, string stackTrace)
    {
        telemetry.AddCustomDimension("Message", message);
        telemetry.AddCustomDimension("ExceptionType", exceptionType);
        telemetry.AddCustomDimension("Input", input);
        telemetry.AddCustomDimension("Metadata", metadata);
        telemetry.AddCustomDimension("Details", details is IDictionary<string, object> values
            ? string.Join("; ", values.Select(x => $"{x.Key}={x.Value}"))
            : details?.ToString());
        telemetry.AddCustomDimension("StackTrace", stackTrace);
        telemetry.TrackEvent(HttpFailureEvent);
    }

    /// <summary>
    /// Records the exception of a synchronization job, with the job's name as its source.
    /// </summary>
    public static void LogSyncException(this ITmhTelemetry telemetry, Exception exception, string source)
    {
        telemetry.AddCustomDimension("Source", source);
        telemetry.TrackException(exception);
    }
}
