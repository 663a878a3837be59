namespace UiPath.Studio.Plugin.Workflow.Execution.Models;

/// <summary>
/// Where a debugging session runs: on this machine (remote debugging disabled) or on an
/// unattended robot of the current Orchestrator folder.
/// </summary>
public enum RemoteDebuggingTarget
{
    Disabled,
    UnattendedRobot
}
