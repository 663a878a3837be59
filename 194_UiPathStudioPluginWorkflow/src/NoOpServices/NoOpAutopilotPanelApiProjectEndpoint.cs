/*
 * Implements the Autopilot panel project endpoint and the IPC handshake with methods that do no
 * work. Each returns an already completed task: false for the handshake and for card removal, and
 * a new Void for card actions.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Plugin.Workflow.Contracts.AiRobot;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.NoOpServices
{
    internal class NoOpAutopilotPanelApiProjectEndpoint : IAutopilotPanelApiProjectEndpoint, IIpcHandshake
    {
        public Task<Void> ExecuteCardAction(string cardId)
        {
            return Task.FromResult(new Void());
        }
        public Task<bool> Handshake(Message<HandshakeArgs> m)
        {
            return Task.FromResult(false);
        }
        public Task OnConnectionEstablished()
        {
            return Task.CompletedTask;
        }
        public Task<bool> RemoveCard(string cardId)
        {
            return Task.FromResult(false);
        }
    }
}
