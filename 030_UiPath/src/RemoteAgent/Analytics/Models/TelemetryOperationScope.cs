using System;
using System.Diagnostics;
using UiPath.RemoteAgent.Analytics.Services;

namespace UiPath.RemoteAgent.Analytics.Models;

/// <summary>
/// Times an operation from its creation to its disposal and then tracks it, successful or not.
/// </summary>
public sealed class TelemetryOperationScope : IDisposable
{
    private readonly string _name;
    private readonly ITelemetryProvider _telemetryProvider;
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

    public TelemetryOperationScope(string name, ITelemetryProvider telemetryProvider)
    {
        _name = name;
        _telemetryProvider = telemetryProvider;
    }

    public bool Success { get; set; }

    public void Dispose() => _telemetryProvider.TrackOperation(_name, Success, _stopwatch.Elapsed);
}
