/*
 * After a model change, reworks the auto-filled output arguments of the changed activity. An
 * output whose expression still names this same activity's output of the same name is kept, and a
 * root variable with that name is created if none exists. Every other auto-filled output is
 * cleared. The feature setting is read once, on first use, and EnableBehavior can switch the
 * behavior off at run time. All edits to the activity happen inside one editing scope.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Linq;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class ClearActivityOutputExpressionOnPasteActivityBehavior : ModelService_ModelChangedBehavior, IClearActivityOutputExpressionOnPasteActivityBehavior
{
    private readonly Lazy<bool> _isSettingsEnabled;

    private bool _isEnabled = true;
    
    public ClearActivityOutputExpressionOnPasteActivityBehavior(IProjectWrapper projectWrapper, IProfile profile, ISettingsServiceWrapper settingsService)
    {
        // This is evaluated on the first Execute and then cached, so later setting changes are not
        // seen by this instance.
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

        var (_, activity) = contextObject.ModelChangeInfo.GetChangedActivities();
        if (activity is null)
        {
            return;
        }

        var properties = activity.GetAutoFilledOutputProperties();
        if (properties is null || !properties.Any())
        {
            return;
        }

        var activityIdRef = activity.GetActivityIdRef();
        using (var editingScope = activity.BeginEdit())
        {
            foreach (var property in properties)
            {
                var expression = ((property.Value?.GetCurrentValue() as OutArgument)?.Expression)?.GetExpressionString()?.Trim();
                // Outputs that are unset, are not OutArguments, or refer to another activity or
                // another output name fall to the else branch and are cleared.
                if (expression != null && expression.IsExpressionActivityOutput(out var activityReference, out var outputName, out _) && activityReference == activityIdRef && outputName == property.Name)
                {
                    // use target variable instead
                    if (designerOwner.GetRootVariables()?.Any(v => v.GetVariableName() == expression) != true)
                    {
                        // The whole trimmed expression becomes the variable name, and the
                        // property's underlying output type becomes its type.
                        var targetVariable = Variable.Create(expression, property.GetOutputUnderlyingType(), VariableModifiers.None);
                        var rootVariables = designerOwner.GetRootModelItem().GetVariableCollection();
                        using (var variablesScope = rootVariables.BeginEdit())
                        {
                            rootVariables.Add(targetVariable);
                            variablesScope.Complete();
                        }
                    }
                }
                else
                {
                    property.ClearValue();
                }
            }
            
            // A single Complete after the loop commits all cleared values together.
            editingScope.Complete();
        }
    }
}
