/*
 * Connects to a hub URL, disconnects, and sends typed commands. Incoming commands and disconnects
 * are handed to the assigned HubClient. UseCommandSplitting sets whether outgoing commands may be
 * sent in parts.
 */
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public interface IDebugHubConnection
    {
        bool UseCommandSplitting { get; set; }

        IDebugHubClient HubClient { get; set; }

        Task ConnectAsync(string hubUrl, System.Threading.CancellationToken cancellationToken = default);

        Task DisconnectAsync();

        Task SendCommandAsync(ExecutorCommandType commandType, ExecutorCommand command = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
