/*
 * Registers the property types of a non-activity item that is added to a collection, so the
 * designer knows those types. Changes where either the old or the new side is an activity are
 * skipped, as are items whose type is named NamespaceData. Errors are traced.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RegisterTypesOnAddedNonActivityBehavior : ModelService_ModelChangedBehavior
{
    private const string NamespaceDataName = "NamespaceData";

    public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        try
        {
            var (from, to) = contextObject.ModelChangeInfo.GetChangedActivities();

            var isChangedToActivity = to?.GetCurrentValue() is System.Activities.Activity;
            var isChangedFromActivity = from?.GetCurrentValue() is System.Activities.Activity;

            // Any change involving an activity on either side is ignored here.
            if (isChangedToActivity || isChangedFromActivity)
            {
                return;
            }

            var isAddedItem = contextObject.ModelChangeInfo?.ModelChangeType == ModelChangeType.CollectionItemAdded;
            // Compares only the simple type name, so any type named NamespaceData is skipped
            // whatever its namespace.
            var isNamespaceItem = contextObject.ModelChangeInfo?.Value?.ItemType.Name == NamespaceDataName;

            if (isAddedItem && !isNamespaceItem)
            {
                // The types come from every property ModelItemHelper finds on the added item.
                var props = ModelItemHelper.GetAllProperties(contextObject.ModelChangeInfo?.Value)?.Select(a => a.PropertyType);
                designerOwner.RegisterTypes(props);
            }
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }
}
