/*
 * Defines the telemetry contract: start a traced operation returned as an Activity, or record one
 * named event, each with an optional parent context.
 */
using System.Diagnostics;

namespace UiPath.Service.Core.Telemetry
{
    public interface IRobotTelemetryClient
    {
        Activity StartOperation(string operationName, object[] payloads, ActivityContext parentContext = default);
        void TrackEvent(string eventName, object[] payloads, ActivityContext parentContext = default);
    }
}
