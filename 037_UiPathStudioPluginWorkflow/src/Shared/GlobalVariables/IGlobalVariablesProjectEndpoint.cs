/*
 * Contract for an IPC endpoint that extends the handshake and takes one asynchronous
 * project-opened notification, which returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesProjectEndpoint : IIpcHandshake
    {
        Task<bool> OnProjectOpened();
    }
}
