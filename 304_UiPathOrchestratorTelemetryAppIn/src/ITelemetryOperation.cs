using System;

namespace UiPath.Orchestrator.Telemetry.AppInsight
{
    /// <summary>
    /// An open telemetry operation; it is sent, with its outcome, when disposed.
    /// </summary>
    public interface ITelemetryOperation : IDisposable
    {
        bool? Success { get; set; }
    }
}
