/*
 * IPC-handshaking contract whose single call passes on a changed active document id and completes
 * with a Void result.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface ISimpleDocumentServiceProjectEndpoint : IIpcHandshake
    {
        Task<Void> RaiseActiveDocumentChanged(string id);
    }
}
