using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.RemoteAgent.Analytics.Services;

namespace UiPath.RemoteAgent.Analytics;

/// <summary>
/// Writes the agent's telemetry to its trace: no telemetry service is reached from here.
/// </summary>
public class AnalyticsProvider : ITelemetryProvider
{
    public AnalyticsProvider(IAnalyticsContextProvider contextProvider)
    {
        ContextProvider = contextProvider;
    }

    public IAnalyticsContextProvider ContextProvider { get; }

    public void FireEvent(Exception exception)
    {
        var properties = string.Join(", ", ContextProvider.Properties.Select(p => $"{p.Key}={p.Value}"));
        Trace.TraceInformation($"Telemetry event: {properties}" + (exception == null ? string.Empty : $", Exception={exception.GetType().Name}"));
    }

    public void TrackOperation(string name, bool success, TimeSpan duration) =>
        Trace.TraceInformation($"Telemetry operation {name}: Success={success}, Duration={duration.TotalMilliseconds:0}ms");
}

public class AnalyticsContextProvider : IAnalyticsContextProvider
{
    public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
}
