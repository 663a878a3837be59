/*
 * Runs one debug session over SignalR with the given settings.
 */
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IRobotExecutorSignalrClient : IDisposable
{
    Task ExecuteAsync(SignalrDebugSettings settings);
}
