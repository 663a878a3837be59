/*
 * IPC contract the host serves: a handshake plus one call that runs cleanup with the given init
 * arguments.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public interface IProjectCleanupHostIpcService : IIpcHandshake
    {
        Task<Void> StartProjectCleanup(ProjectCleanupHostServerInitArgs args);
    }
}
