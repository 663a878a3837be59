/*
 * Contract for an endpoint that gets asynchronous project-opened and project-closing
 * notifications, each of which returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes
{
    public interface IJitAssemblyProjectEndpoint
    {
        Task<bool> OnProjectOpened();
        public Task<bool> OnProjectClosing();
    }
}
