using System.Activities.Presentation.View;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Shared.Workflow;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// Serves <see cref="DesignerDebugProxy"/>'s calls in the project process, on the UI dispatcher
    /// (the designers are UI-bound), through the designer of the workflow: its model items manager
    /// finds activities, its highlighting service shows them.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DesignerDebugService(IDesignerRepository workflowRepository, IDispatcherService dispatcherService) : IDesignerDebugService
    {
        public Task<WorkflowLocationDetails> GetSelectableLocationDetails(string workflowId, string activityId) => dispatcherService.InvokeAsync(() =>
            workflowRepository.TryGetDesigner(workflowId)?.GetService<IModelItemsManager>()
                ?.GetSelectableLocationDetails(CompositeActivityIdFactory.FromPlatformId(activityId)));

        public Task<CompositeActivityId> GetParentActivityId(string workflowId, CompositeActivityId activityId) => dispatcherService.InvokeAsync(() =>
            workflowRepository.TryGetDesigner(workflowId)?.GetService<IModelItemsManager>()?.GetParentActivityId(activityId));

        public Task<Void> Highlight(WorkflowHighlight highlight) => dispatcherService.InvokeAsync(() =>
        {
            workflowRepository.TryGetDesigner(highlight?.WorkflowId)?.GetService<IDesignerHighlightingService>()?.HighlightActivity(highlight);
            return new Void();
        });

        /// <summary>A highlighted activity is the designer's selection: clearing empties it.</summary>
        public Task<Void> ClearHighlighting(string workflowId) => dispatcherService.InvokeAsync(() =>
        {
            workflowRepository.TryGetDesigner(workflowId)?.Context?.Items.SetValue(new Selection());
            return new Void();
        });
    }
}
