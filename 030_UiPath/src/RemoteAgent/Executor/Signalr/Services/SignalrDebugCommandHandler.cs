namespace UiPath.RemoteAgent.Executor.Signalr.Services;

/// <summary>
/// The later agent's SignalR debugging command, as its registry names it; in this program the
/// robot command's handler (Program) starts the SignalR agent, so nothing resolves this one.
/// </summary>
internal class SignalrDebugCommandHandler
{
}
