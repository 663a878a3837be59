using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

/// <summary>
/// The kind of an instrumented operation; its name becomes the type of the dependency record that
/// the operation sends (BackgroundTelemetryInitializer copies it from the context).
/// </summary>
public enum InstrumentedOperationType
{
    Trace
}

/// <summary>
/// The outcome of the current operation, written onto the telemetry context that the operation's
/// dependency record takes its success flag, properties and metrics from.
/// </summary>
public sealed class AppInsightsOperationContext
{
    public AppInsightsOperationContext(ITelemetryContext context)
    {
        MetricsAndProperties = context;
    }

    public ITelemetryContext MetricsAndProperties { get; }

    public void Success(bool success)
    {
        if (MetricsAndProperties is IAppInsightsContext appInsightsContext)
        {
            appInsightsContext.Success = success;
        }
    }

    public void Fail(Exception exception)
    {
        Success(false);
        MetricsAndProperties.Properties["error.type"] = exception.GetType().FullName;
        MetricsAndProperties.Properties["error.message"] = exception.Message;
    }
}

public static class TmhTelemetryOperations
{
    extension(ITmhTelemetry telemetry)
    {
        /// <summary>
        /// The current operation's context.
        /// </summary>
        public AppInsightsOperationContext AppInsightsContext => new(telemetry.CurrentContext);

        /// <summary>
        /// Runs the delegate as a named operation of the given kind.
        /// </summary>
        public Task TrackOperation(string operationName, InstrumentedOperationType operationType, Func<Task> func)
        {
            if (telemetry.CurrentContext is IAppInsightsContext appInsightsContext)
            {
                appInsightsContext.Type = operationType.ToString();
            }

            return telemetry.TrackOperationAsync(new OperationOptions { OperationName = operationName }, func);
        }
    }
}
