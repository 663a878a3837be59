/*
 * Registers a single type with the designer when a variable is added to a collection, or when a
 * property changes to a Type value that derives from Argument. The registration is queued on the
 * dispatcher with BeginInvoke rather than run inside the change notification.
 * GetVariableUnderlyingType chooses which type is registered. Errors raised before queuing are
 * traced.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RegisterTypesOnVariableOrArgumentTypeChangedBehavior : ModelService_ModelChangedBehavior
{
    private readonly IDispatcherService _dispatcherService;

    public RegisterTypesOnVariableOrArgumentTypeChangedBehavior(IDispatcherService dispatcherService)
    {
        _dispatcherService = dispatcherService;
    }

    public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        try
        {
            var modelChangeInfo = contextObject?.ModelChangeInfo;
            if (!IsVariableChanged(modelChangeInfo) && !IsArgumentChanged(modelChangeInfo))
            {
                return;
            }

            // The lambda captures modelChangeInfo; the registered array holds one element, which
            // is null when GetVariableUnderlyingType matches neither case.
            _dispatcherService.BeginInvoke(() => designerOwner.RegisterTypes(new[] { GetVariableUnderlyingType(modelChangeInfo.Value) }), false);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }

    private static bool IsVariableChanged(ModelChangeInfo modelChangeInfo)
    {
        // Only additions count; removing a variable or editing one does not trigger registration.
        return modelChangeInfo != null
               && modelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemAdded
               && modelChangeInfo.Value.IsVariable();
    }

    private static bool IsArgumentChanged(ModelChangeInfo modelChangeInfo)
    {
        if (modelChangeInfo != null && modelChangeInfo.ModelChangeType == ModelChangeType.PropertyChanged)
        {
            // The new value must itself be a Type, such as typeof(InArgument<int>), and assignable
            // to Argument.
            if (modelChangeInfo.Value?.GetCurrentValue() is Type type)
            {
                return typeof(System.Activities.Argument).IsAssignableFrom(type);
            }
        }

        return false;
    }

    /// <summary>
    /// Example: an item of type Variable&lt;string&gt; gives string; an item whose value is the
    /// Type InArgument&lt;int&gt; gives int; a non-generic type gives null.
    /// </summary>
    private static Type GetVariableUnderlyingType(ModelItem modelItem)
    {
        var variableType = modelItem.ItemType;
        if (variableType.IsGenericType && variableType.GetGenericTypeDefinition() == typeof(System.Activities.Variable<>))
        {
            return variableType.GenericTypeArguments[0];
        }

        if (modelItem.GetCurrentValue() is Type currentType && currentType.IsGenericType)
        {
            return currentType.GenericTypeArguments[0];
        }

        return null;
    }
}
