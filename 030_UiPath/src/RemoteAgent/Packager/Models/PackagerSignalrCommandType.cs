namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// Names of the commands the packager agent and its peer exchange over the hub.
/// </summary>
public enum PackagerSignalrCommandType
{
    Start,
    Stop,
    Alive,
    PeerDisconnected,
    SetLogMessage,
    SetExecutionStarted,
    SetExecutionCompleted,
}
