/*
 * When an OutArgument property of an activity is rebound to a different expression, removes the
 * root variable that served as that activity's linked output for the property. The checks run in
 * order: enabled, a property change, an OutArgument property, a non-null old expression that
 * differs from the new one and reads as this activity's output for this property. Only then is the
 * first root variable named exactly like the old expression removed.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Services;
using System.Linq;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public class RemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior : ModelService_ModelChangedBehavior, IRemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior
{
    /// <summary>
    /// Read on the first Execute and then fixed for the lifetime of the instance.
    /// </summary>
    private readonly Lazy<bool> _isSettingsEnabled;
    private bool _isEnabled = true;

    public RemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior(IProjectWrapper projectWrapper, IProfile profile, ISettingsServiceWrapper settingsService)
    {
        _isSettingsEnabled = new Lazy<bool>(() => ActivitiesWithOutputHelper.IsActivityWithOutputsEnabled(projectWrapper, profile, settingsService));
    }

    public void EnableBehavior(bool enable)
    {
        _isEnabled = enable;
    }

    public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        if (!_isSettingsEnabled.Value || !_isEnabled)
        {
            return;
        }

        if (contextObject.ModelChangeInfo.ModelChangeType != ModelChangeType.PropertyChanged)
        {
            return;
        }

        var propertyName = contextObject.ModelChangeInfo.PropertyName;
        if (propertyName == null)
        {
            return;
        }

        // The property is looked up by name on the changed subject; a missing subject or property
        // ends processing.
        if (contextObject.ModelChangeInfo.Subject?.Properties[propertyName] is not { } modelProperty)
        {
            return;
        }

        if (!typeof(System.Activities.OutArgument).IsAssignableFrom(modelProperty.PropertyType))
        {
            return;
        }

        // Null when the old value was not an OutArgument or had no expression, in which case
        // nothing is cleaned up.
        var oldValueExpressionString = (contextObject.ModelChangeInfo.OldValue?.GetCurrentValue() as System.Activities.OutArgument)?.Expression?.GetExpressionString()?.Trim();

        if (oldValueExpressionString == null)
        {
            return;
        }

        var newValueExpressionString = (contextObject.ModelChangeInfo.Value?.GetCurrentValue() as System.Activities.OutArgument)?.Expression?.GetExpressionString()?.Trim();

        // Example: an old expression that IsExpressionActivityOutput reads as activity A's
        // property Result is handled only when the change was to Result; a change to another
        // property keeps the variable.
        if (oldValueExpressionString == newValueExpressionString
            || !oldValueExpressionString.IsExpressionActivityOutput(out var activityId, out var propertyNameVariable, out _)
            || propertyNameVariable != propertyName)
        {
            return;
        }

        // The id must match the property's own parent activity, so a variable linked to another
        // activity's output is kept.
        if (activityId != modelProperty.Parent.GetActivityIdRef())
        {
            return;
        }

        var variableCollection = designerOwner.GetRootModelItem()?.GetVariableCollection();
        if (variableCollection == null)
        {
            return;
        }

        // The variable name is compared with the whole trimmed old expression, and only the first
        // match is removed.
        var modelItem = variableCollection.FirstOrDefault(v => v.GetVariableName() == oldValueExpressionString);
        if (modelItem != null)
        {
            variableCollection.Remove(modelItem);
        }
    }
}
