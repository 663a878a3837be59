/*
 * Stands in for both the technical and business telemetry services when telemetry is off. Every
 * Track call discards its data, while the operation-wrapping methods still run the supplied
 * delegate, so callers behave the same either way.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Telemetry;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

[ExcludeFromCodeCoverage]
public sealed class NullTelemetry(ITelemetryContext context) : ITmhTelemetry, ITmhBusinessTelemetry
{
    /// <summary>
    /// Returns the injected context unchanged, so code that reads context data still works when
    /// telemetry is disabled.
    /// </summary>
    public ITelemetryContext CurrentContext => context;

    public void TrackEvent(string eventName)
    {
    }

    public void TrackException(Exception exception)
    {
    }

    public void TrackMetric(string name, double value)
    {
    }

    /// <summary>
    /// Nothing is timed or recorded: the delegate's exceptions and returned task pass straight
    /// through to the caller.
    /// </summary>
    public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();

    public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) => operation();

    public Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation) =>
        operation();

    public void TrackBusinessEvent(BusinessEvent businessEvent)
    {
    }
}
