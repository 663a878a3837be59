/*
 * Maps between workflow designer ModelItems and activity IdRefs in both directions. It refreshes
 * the IdRefs, lists the activity items under a root, and finds the parent activity id and the
 * selectable item or location for an activity.
 */
using System.Collections.Generic;
using System.Activities.Presentation.Model;
using UiPath.Shared.Workflow;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public interface IModelItemsManager
    {
        void UpdateIdRefs();
        string GetActivityIdRef(ModelItem item);
        ModelItem GetModelItem(string activityIdRef);
        IReadOnlyCollection<ModelItem> GetActivitiesModelItems(ModelItem root);
        CompositeActivityId GetParentActivityId(CompositeActivityId activityId);
        ModelItem GetSelectableModelItem(ModelItem modelItem);
        WorkflowLocationDetails GetSelectableLocationDetails(CompositeActivityId activityId);
    }
}
