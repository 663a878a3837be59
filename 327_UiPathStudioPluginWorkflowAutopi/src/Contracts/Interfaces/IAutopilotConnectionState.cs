namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// Whether the autopilot service can be reached; the shell endpoints of the autopilot features mirror it.
/// </summary>
public interface IAutopilotConnectionState : IWithObservableAvailability
{
}
