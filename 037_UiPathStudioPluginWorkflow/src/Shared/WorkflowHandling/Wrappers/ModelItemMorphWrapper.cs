/*
 * Wraps an activity instance in a new model item, then uses MorphHelper to morph the old item's
 * object and properties onto it.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;

public class ModelItemMorphWrapper : IModelItemMorphWrapper 
{
    public ModelItem GetMorphedModelItem(ModelItem oldModelItem, EditingContext editingContext, Activity activityInstance, bool updateDisplayName = true)
    {
        var morphedInstance = ModelFactory.CreateItem(editingContext, activityInstance);

        MorphHelper.MorphObject(oldModelItem, morphedInstance);
        MorphHelper.MorphProperties(oldModelItem, morphedInstance);

        // When the flag is false, DisplayName is set again from the activity instance after
        // morphing. If the item has no DisplayName property, this step is skipped.
        if (!updateDisplayName)
        {
            morphedInstance.Properties[ModelItemPropertyNames.DisplayName]?.SetValue(activityInstance.DisplayName);
        }

        return morphedInstance;
    }
}
