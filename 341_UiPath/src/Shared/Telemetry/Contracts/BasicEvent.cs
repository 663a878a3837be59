using TelemetryClient.Contracts.Model;

namespace UiPath.Shared.Telemetry.Contracts;

/// <summary>
/// An event with only a name and a container.
/// </summary>
internal class BasicEvent : TelemetryEvent
{
    public BasicEvent(string name, string container) : base(name, container)
    {
    }
}

/// <summary>
/// An operation with only a name and a container.
/// </summary>
internal class BasicOperation : TelemetryOperation
{
    public BasicOperation(string name, string container) : base(name, container)
    {
    }
}
