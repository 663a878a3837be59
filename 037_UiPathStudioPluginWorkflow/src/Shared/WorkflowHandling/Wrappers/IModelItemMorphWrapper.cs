/*
 * Builds a new designer model item for an activity from an existing model item, with a flag about
 * the display name.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;

public interface IModelItemMorphWrapper
{
    ModelItem GetMorphedModelItem(ModelItem oldModelItem, EditingContext editingContext, Activity activityInstance, bool updateDisplayName = true);
}
