/*
 * ShouldSplit decides from the full JSON whether splitting is needed. Split turns a typed
 * command's JSON into partial commands.
 */
using System.Collections.Generic;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface IExecutorCommandSplitter
    {
        bool ShouldSplit(string fullJson);

        IEnumerable<PartialExecutorCommand> Split(ExecutorCommandType commandType, string fullJson);
    }
}
