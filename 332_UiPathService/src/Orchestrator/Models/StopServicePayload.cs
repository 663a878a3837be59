/*
 * Heartbeat payload that also carries a settable sequence of heartbeat data entries.
 */
namespace UiPath.Service.Orchestrator.Models;

public sealed class StopServicePayload : HeartbeatPayload
{
    public IEnumerable<HeartbeatData> Heartbeats { get; set; }
}
