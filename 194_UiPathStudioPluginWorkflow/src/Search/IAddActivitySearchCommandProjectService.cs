/*
 * Contracts for the activity search command palette. A project-side IPC endpoint extends
 * IIpcHandshake and receives a close reason. The service opens the palette for a search context,
 * raises Closed, and can try to execute a single result directly.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    public interface IAddActivitySearchCommandProjectEndpoint : IIpcHandshake
    {
        Task<Void> OnClosed(CloseReason closeReason);
    }

    public interface IAddActivitySearchCommandProjectService
    {
        event EventHandler<CloseEventArgs> Closed;

        Task OpenCommandPalette(ActivitySearchContext searchContext);

        Task<bool> TryExecuteSingleResult(ActivitySearchContext searchContext);
    }
}
