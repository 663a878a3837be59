using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    /// <summary>
    /// Workflow-domain side of the designer bridge: acts on the activities of a designer (by the workflow's id),
    /// across the app domain boundary.
    /// </summary>
    public interface IObjectBrowserDesignerProxyClient
    {
        AppDomainAwaitable<bool> AddToLibrary(string workflowId, string activityId);

        AppDomainAwaitable<bool> RefreshLibraryContent(string workflowId, IReadOnlyCollection<string> activityIds);
    }
}
