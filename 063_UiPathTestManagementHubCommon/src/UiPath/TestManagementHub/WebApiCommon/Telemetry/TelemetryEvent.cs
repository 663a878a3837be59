namespace UiPath.TestManagementHub.WebApiCommon.Telemetry;

/// <summary>
/// A custom event that a client posts to be tracked: its name, with the dimensions and metrics it
/// carries.
/// </summary>
public class TelemetryEvent : TelemetryEventData
{
    public string Name { get; set; }
}
