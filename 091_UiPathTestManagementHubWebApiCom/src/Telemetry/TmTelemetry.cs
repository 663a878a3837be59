/*
 * Declares telemetry contracts for business events and for tracking events, exceptions, metrics
 * and operations, along with constants for event names. AddCustomDimension has a default body that
 * writes into the current context's properties. It does nothing when there is no current context.
 */
using System;
using System.Threading.Tasks;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.TestManagementHub.WebApiCommon.Telemetry;

public interface ITmhBusinessTelemetry
{
    void TrackBusinessEvent(BusinessEvent businessEvent);
}

public interface ITmhTelemetry
{
    ITelemetryContext CurrentContext { get; }

    void TrackEvent(string eventName);

    /// <summary>
    /// Adds a property that the operation's later events carry.
    /// </summary>
    void AddCustomDimension(string name, string value)
    {
        if (CurrentContext is { } context)
        {
            // This is an indexer assignment, so adding the same name twice keeps the last value
            // instead of throwing.
            context.Properties[name] = value;
        }
    }

    void TrackException(Exception exception);

    void TrackMetric(string name, double value);

    void TrackOperation(OperationOptions operationOptions, Action operation);

    Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation);

    Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation);
}

/// <summary>
/// Event names use a dotted Area.Action form.
/// </summary>
public static class TelemetryEvents
{
    public const string AuthenticateLogIn = "Authenticate.LogIn";
    public const string TestExecutionCreate = "TestExecution.Create";

    public const string TenantMigrationCompatibilityReport = "TenantMigration.CompatibilityReport";
    public const string TenantMigrationPreMaintenanceDataMove = "TenantMigration.PreMaintenanceDataMove";
    public const string TenantMigrationMaintenanceMode = "TenantMigration.MaintenanceMode";
}
