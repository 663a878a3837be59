namespace UiPath.RemoteAgent.Models;

/// <summary>
/// Type of the remote agent
/// </summary>
public enum AgentType
{
    /// <summary>
    /// Classic Remote Debug agent
    /// </summary>
    ExecutorTcp,

    /// <summary>
    /// Remote Agent agent
    /// </summary>
    ExecutorSignalR,

    /// <summary>
    /// Packager agent
    /// </summary>
    Packager
}
