/*
 * A project-side IPC endpoint that forwards the request to focus the properties window to the
 * shell endpoint, through the base class's proxy.
 */
using System.Threading.Tasks;
using Nito.AsyncEx;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.ToolWindows;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.ToolWindows
{
    public sealed class ToolWindowProjectEndpoint : TwoWayProjectEndpointBase<IToolWindowShellEndpoint>, IToolWindowProjectEndpoint
    {
        public Task FocusPropertiesWindow() => _proxy.FocusPropertiesWindow();
    }
}
