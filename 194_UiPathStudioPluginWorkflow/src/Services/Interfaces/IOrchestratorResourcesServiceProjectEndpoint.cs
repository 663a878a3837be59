/*
 * IPC-handshaking contract with a single call that raises the folder-context-changed notification
 * on its implementing side.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IOrchestratorResourcesServiceProjectEndpoint : IIpcHandshake
    {
        Task RaiseFolderContextChanged();
    }
}
