/*
 * Callbacks a hub connection invokes on its client: one for each incoming typed JSON command, and
 * one when the connection is lost.
 */
using System;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface IDebugHubClient
    {
        Task OnExecuteCommandAsync(ExecutorCommandType commandType, string jsonCommand);

        Task OnDisconnectedAsync(Exception exception);
    }
}
