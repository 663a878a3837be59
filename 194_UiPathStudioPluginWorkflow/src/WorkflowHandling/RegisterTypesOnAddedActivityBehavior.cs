/*
 * When a model change brings an activity into the workflow, gathers the types it uses and
 * registers them with the designer. These are variable types, property types of the contained
 * activities, and their item types. It then registers the namespaces TextExpressionHelper reports
 * for the activity's implementation. Any failure is traced and the change is otherwise ignored.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RegisterTypesOnAddedActivityBehavior : ModelService_ModelChangedBehavior
{
    public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
    {
        try
        {
            // Only the new side of the change matters; when the new side is not an Activity, for
            // example on removal, nothing is registered.
            var (_, to) = contextObject.ModelChangeInfo.GetChangedActivities();

            if (to?.GetCurrentValue() is not System.Activities.Activity activity)
            {
                return;
            }

            var modelService = designerOwner.GetService<ModelService>();

            var activities = modelService.GetActivities(to);
            // Variables are collected with ModelService.Find under the added item, and each
            // contributes its declared Type.
            var variableTypes = modelService.Find(to, typeof(System.Activities.Variable))
                                            .Select(s => s.GetCurrentValue())
                                            .OfType<System.Activities.Variable>()
                                            .Select(v => v.Type);

            var activityPropTypes = activities
                                    .SelectMany(a => a.GetAllProperties())
                                    .Select(a => a.PropertyType);

            var itemTypes = activities.Select(a => a.ItemType);

            // Union drops repeats across the three sources; for example, a Variable<string> and a
            // string activity property yield a single string entry.
            var allPropTypes = variableTypes
                               .Union(activityPropTypes)
                               .Union(itemTypes)
                               .Distinct();

            designerOwner.RegisterTypes(allPropTypes);

            var namespacesForImplementation = TextExpressionHelper.GetNamespacesForImplementation(activity);
            designerOwner.RegisterNamespaces(namespacesForImplementation);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }
}
