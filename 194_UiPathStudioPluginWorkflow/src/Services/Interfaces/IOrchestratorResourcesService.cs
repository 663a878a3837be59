/*
 * Refreshes Orchestrator resources, returns the current folder asynchronously, and raises an event
 * when the folders context changes.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IOrchestratorResourcesService
    {
        Task RefreshResources();
        event EventHandler FoldersContextChanged;
        Task<OrchestratorFolderResource> GetCurrentFolderAsync();
    }
}
