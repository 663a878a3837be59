using System;
using System.Collections.Generic;

namespace UiPath.RemoteAgent.Analytics.Services;

/// <summary>
/// The properties that every telemetry event of the agent's job carries.
/// </summary>
public interface IAnalyticsContextProvider
{
    IDictionary<string, string> Properties { get; }
}

/// <summary>
/// Sends the agent's telemetry: the job's event with its context, and timed operations.
/// </summary>
public interface ITelemetryProvider
{
    IAnalyticsContextProvider ContextProvider { get; }

    /// <summary>Sends the job's event; a null exception means the job did not fail with one.</summary>
    void FireEvent(Exception exception);

    void TrackOperation(string name, bool success, TimeSpan duration);
}
