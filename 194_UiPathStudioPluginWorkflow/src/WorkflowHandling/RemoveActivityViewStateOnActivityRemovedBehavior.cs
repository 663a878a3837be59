/*
 * When a model change removes or replaces an activity, asks the activity view-state service to
 * delete the view state kept for the old activity. Only the old side is checked, and errors are
 * traced.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RemoveActivityViewStateOnActivityRemovedBehavior : ModelService_ModelChangedBehavior
{
    private readonly IActivityViewStateService _activityViewStateService;

    public RemoveActivityViewStateOnActivityRemovedBehavior(IActivityViewStateService activityViewStateService)
    {
        _activityViewStateService = activityViewStateService;
    }

    public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        try
        {
            var (from, _) = contextObject.ModelChangeInfo.GetChangedActivities();

            // Nothing happens when the old side is missing or is not an Activity, as with a pure
            // addition.
            if (from?.GetCurrentValue() is not System.Activities.Activity)
            {
                return;
            }

            _activityViewStateService.RemoveActivityViewState(from);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }
}
