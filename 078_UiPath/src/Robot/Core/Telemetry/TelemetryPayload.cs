namespace UiPath.Robot.Core.Telemetry
{
    /// <summary>
    /// Wrapper that contains a name and payload.
    /// </summary>
    /// <param name="Name">The name of the object.</param>
    /// <param name="Payload">The contents of the payload.</param>
    public record TelemetryPayload(string Name, object Payload, bool IsInheritable);
}
