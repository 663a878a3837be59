/*
 * Finds an activity's model item in an open workflow designer by workflow id and activity id,
 * running the search through the dispatcher service, and can optionally select and focus-highlight
 * the activity it finds.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Utilities
{
    public static class WfInspection
    {
        internal static ModelItem GetModelItemForActivity(this IServiceLocator locator, string workflowId, string activityId, bool focusWhenFound = false)
        {
            ModelItem result = null;
            locator.RunOnDispatcher(() =>
            {
                var designerRepository = locator.ResolveType<IDesignerRepository>();
                // A non-null workflowId selects the designer whose UniqueId equals it; First
                // throws InvalidOperationException when no designer matches.
                IWorkflowDesigner targetDesigner = workflowId switch
                {
                    null => designerRepository.GetAllDesigners().First(), // If no Id is given, default to the first opened designer
                    _ => designerRepository.GetAllDesigners().First(d => d.UniqueId == workflowId)
                };
                // Each candidate is fully converted by ToDescription, properties included, just to
                // compare its Id. First throws when nothing matches, and an activity without an Id
                // property reads as "<Not found>".
                result = targetDesigner.GetAllActivities().First(a => a.ToDescription().Id == activityId);
                if (focusWhenFound)
                {
                    // A designer that is not a DesignerWrapper makes the next line throw.
                    var designerWrapper = targetDesigner as DesignerWrapper;
                    // The activity is selected in the designer's context before the highlight is
                    // requested.
                    Selection.Select(designerWrapper.Context, result);
                    var highlightService = targetDesigner.GetService<IDesignerHighlightingService>();
                    // The highlight uses the activity's own id with HighlightType.FocusOnly.
                    highlightService.HighlightActivity(new(result.GetActivityId(), null) { Type = HighlightType.FocusOnly });
                }
            });
            return result;
        }
    }
}
