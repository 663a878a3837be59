/*
 * Lists the two connection kinds an agent can run with: TCP or SignalR.
 */
namespace UiPath.RemoteDebugging.Agent.Common;

public enum AgentType
{
    Tcp,
    SignalR
}
