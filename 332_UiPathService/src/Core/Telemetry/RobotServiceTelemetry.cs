using System.Diagnostics;

namespace UiPath.Service.Core.Telemetry;

/// <summary>
/// The robot service's telemetry source: its operations and events are activities of
/// RobotActivitySource, which RobotTelemetryHosting listens to. A serverless job's operations hang
/// under the parent operation made for it.
/// </summary>
public sealed class RobotServiceTelemetry
{
    public static readonly ActivitySource RobotActivitySource = new("UiPath.Robot.Service");

    private static readonly RobotServiceTelemetry _instance = new();

    private RobotServiceTelemetry()
    {
    }

    public static RobotServiceTelemetry Instance() => _instance;

    /// <summary>
    /// The operation of the serverless job that started last; null before one, or when nothing
    /// listens to the source.
    /// </summary>
    public Activity ParentOperation { get; private set; }

    /// <summary>
    /// Starts the job's operation, under the caller's trace and span when both are given (W3C ids),
    /// and ends the one it replaces.
    /// </summary>
    public void CreateNewParentOperation(Guid jobId, string traceId, string spanId)
    {
        var parentContext = default(ActivityContext);
        if (!string.IsNullOrEmpty(traceId) && !string.IsNullOrEmpty(spanId))
        {
            parentContext = new ActivityContext(ActivityTraceId.CreateFromString(traceId), ActivitySpanId.CreateFromString(spanId), ActivityTraceFlags.Recorded, isRemote: true);
        }
        var operation = RobotActivitySource.StartActivity("RobotService.ServerlessJob", ActivityKind.Server, parentContext);
        operation?.SetTag("JobId", jobId.ToString());
        var previous = ParentOperation;
        ParentOperation = operation;
        previous?.Stop();
    }
}
