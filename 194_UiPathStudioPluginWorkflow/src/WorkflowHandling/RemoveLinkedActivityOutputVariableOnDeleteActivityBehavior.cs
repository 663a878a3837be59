/*
 * When an activity leaves the workflow, removes the root variables whose names match the
 * expressions bound to its auto-filled output properties. It runs only when the lazily read
 * setting and the EnableBehavior switch both allow it. It does nothing while the designer reports
 * an extract-as-workflow in progress.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Linq;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RemoveLinkedActivityOutputVariableOnDeleteActivityBehavior : ModelService_ModelChangedBehavior, IRemoveLinkedActivityOutputVariableOnDeleteActivityBehavior
{
    /// <summary>
    /// The setting is read on the first Execute and then stays fixed for the lifetime of the
    /// instance.
    /// </summary>
    private readonly Lazy<bool> _isSettingsEnabled;
    /// <summary>
    /// On by default; EnableBehavior lets callers suspend and resume cleanup at run time.
    /// </summary>
    private bool _isEnabled = true;

    public RemoveLinkedActivityOutputVariableOnDeleteActivityBehavior(IProjectWrapper projectWrapper, IProfile profile, ISettingsServiceWrapper settingsService)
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

        // While extraction is in progress, removals are not done.
        if (designerOwner.GetService<IExtractAsWorkflowStateService>()?.ExtractingAsWorkflow == true)
        {
            return;
        }

        var (from, _) = contextObject.ModelChangeInfo.GetChangedActivities();
        if (from == null)
        {
            return;
        }

        var modelProperties = from.GetAutoFilledOutputProperties(true);
        if (modelProperties == null || !modelProperties.Any())
        {
            return;
        }

        // Only the root item's variable collection is searched, so variables declared in nested
        // scopes are left as they are.
        var variableCollection = designerOwner.GetRootModelItem()?.GetVariableCollection();
        if (variableCollection == null)
        {
            return;
        }

        // Example: an output property bound to the expression "total" removes the root variable
        // named "total".
        var variableNames = modelProperties.Select(p => p.GetExpressionString()).ToList();
        // The removal is made inside one editing scope; without Complete, disposing the scope
        // would revert it.
        using (var editingScope = variableCollection.BeginEdit())
        {
            variableCollection.RemoveAll(mi => variableNames.Contains(mi.GetVariableName()));
            editingScope.Complete();
        }
    }
}
