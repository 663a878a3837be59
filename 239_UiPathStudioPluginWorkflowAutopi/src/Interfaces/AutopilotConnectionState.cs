namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>The state of the studio's connection to the autopilot service.</summary>
public enum AutopilotConnectionState
{
    Disconnected,
    Active
}
