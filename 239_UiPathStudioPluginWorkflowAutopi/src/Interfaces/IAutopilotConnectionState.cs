namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// The studio's connection to the autopilot service: whether its connection is active, and whether the
/// service is available to the user (a connection can be active while the service is turned off).
/// </summary>
public interface IAutopilotConnectionState : IWithObservableAvailability
{
    AutopilotConnectionState ConnectionState { get; }
}
