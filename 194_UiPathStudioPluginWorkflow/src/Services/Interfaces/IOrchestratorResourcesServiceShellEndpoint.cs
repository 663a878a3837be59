/*
 * Asynchronous refresh and current-folder calls matching the resources service, without its change
 * event.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IOrchestratorResourcesServiceShellEndpoint
    {
        Task RefreshResources();
        Task<OrchestratorFolderResource> GetCurrentFolderAsync();
    }
}
