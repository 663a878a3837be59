/*
 * Runs in the shell process as the endpoint that forwards the tool-window service between the
 * shell and the project process. It brings the Properties tool window into focus on the UI
 * dispatcher.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.ToolWindows;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Shell.ToolWindows
{
    /// <summary>
    /// Represents the endpoint that wraps the <see cref="IToolWindowShellEndpoint"/> service in the shell process.
    /// </summary>
    public sealed class ToolWindowShellEndpoint : TwoWayShellEndpointBase<IToolWindowShellEndpoint, IToolWindowProjectEndpoint>, IToolWindowShellEndpoint, IToolWindowProjectService
    {
        /// <summary>
        /// Used to marshal work onto the UI thread, since tool windows are touched there.
        /// </summary>
        private readonly IDispatcherService _dispatcherService;

        public ToolWindowShellEndpoint(
            IProjectProcessController processController,
            IToolWindowService toolWindowService,
            IDispatcherService dispatcherService)
            : base(processController)
        {
            _toolWindowService = toolWindowService;
            _dispatcherService = dispatcherService;
        }

        public IToolWindowService _toolWindowService { get; }

        public Task FocusPropertiesWindow()
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                // The Properties window is found by comparing its DisplayName with the same
                // localized resource string. If Tools is null or no window matches, nothing is
                // focused and the task still completes.
                var propertiesWindow = _toolWindowService.Tools?.FirstOrDefault(t => t.DisplayName == strings.PropertiesToolWindow_DisplayName);
                propertiesWindow?.Focus();
            });
        }
    }
}
