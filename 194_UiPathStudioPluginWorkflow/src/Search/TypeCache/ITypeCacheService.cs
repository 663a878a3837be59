/*
 * Extends type-cache search with actions on a discovered search result: managing its package,
 * adding the package to the project, and adding the activity to a workflow. It also has an enabled
 * check and a connection-change event. Two endpoint contracts carry these actions over IPC, and
 * the shell side receives the whole result wrapped in JsonValue.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    internal interface ITypeCacheService : ITypeCacheSearchService
    {
        /// <summary>
        /// Subscribers receive a bool argument with each raised change.
        /// </summary>
        event EventHandler<bool> OrchestratorConnectionChanged;
        Task<bool> IsEnabled();

        Task ManagePackage(DiscoveredActivitySearchResult searchResult);
        
        Task AddPackageInProject(DiscoveredActivitySearchResult searchResult);
        
        Task AddActivityInWorkflow(DiscoveredActivitySearchResult searchResult, object addActivityContext);
    }

    internal interface ITypeCacheServiceProjectEndpoint : IIpcHandshake
    {
        /// <summary>
        /// Unlike the shell endpoint, this side receives the activity by class name plus the target
        /// workflow file path, not the whole search result.
        /// </summary>
        Task AddActivityInWorkflow(string activityClassName, JsonValue<object> addActivityContext, string workflowFilePath);
    }

    public interface ITypeCacheServiceShellEndpoint
    {
        Task ManagePackage(JsonValue<DiscoveredActivitySearchResult> searchResult);

        Task<bool> AddPackageInProject(JsonValue<DiscoveredActivitySearchResult> searchResult);

        Task<Void> AddActivityInWorkflow(JsonValue<DiscoveredActivitySearchResult> searchResult, JsonValue<object> addActivityContext);
    }
}
