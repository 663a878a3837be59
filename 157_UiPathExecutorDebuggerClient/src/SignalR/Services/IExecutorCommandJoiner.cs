/*
 * Collects partial commands, and TryJoin outputs the rebuilt command when it returns true.
 */
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface IExecutorCommandJoiner
    {
        bool TryJoin(ExecutorCommandType commandType, string json, out ReconstructedExecutorCommand fullCommand);
    }
}
