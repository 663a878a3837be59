/*
 * When an activity that has no id is added to a collection in the model, fills each of its
 * auto-fill InArgument properties with the name of the first in-scope variable whose type fits.
 * Changes other than collection-item additions are ignored, and so are additions whose value is
 * null.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public sealed class SetPropertyValuesBasedOnContextBehavior : ModelService_ModelChangedBehavior
    {
        #region Overrides

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            if (contextObject?.ModelChangeInfo?.ModelChangeType != ModelChangeType.CollectionItemAdded)
            {
                return;
            }

            var modelItem = contextObject.ModelChangeInfo.Value;
            if (modelItem == null)
            {
                return;
            }

            // If the activity already has an Id then no need to match properties to variables.
            if (modelItem.GetActivityId() != null)
            {
                return;
            }

            var variablesInScope = modelItem.GetVariablesInScope();
            MatchVariablesToActivityProperties(modelItem, variablesInScope);

        }

        #endregion

        #region Helpers

        private void MatchVariablesToActivityProperties(ModelItem activityItem, IEnumerable<ModelItem> variablesInScope)
        {
            // This service may be null, in which case the value is written as a Visual Basic
            // expression.
            var designerInfoService = activityItem.GetEditingContext().Services.GetService<IDesignerInfoService>();
            foreach (var property in activityItem.Properties)
            {
                if (!property.IsAutoFillTargetProperty() || !typeof(InArgument).IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }

                var innerType = property.GetArgumentInnerType();
                foreach (var variable in variablesInScope)
                {
                    // The first generic argument of the variable's item type is its value type:
                    // Variable<string> gives string, while a non-generic item type gives null and
                    // is skipped.
                    var variableReturnType = variable.ItemType.GenericTypeArguments.FirstOrDefault();
                    if (variableReturnType == null || !innerType.IsAssignableFrom(variableReturnType))
                    {
                        continue;
                    }

                    // An interface target needs an exact match: an IEnumerable<string> argument
                    // takes a variable of that type but not one of List<string>. A class target
                    // such as object takes any assignable type.
                    if (innerType.IsInterface && !innerType.Equals(variableReturnType))
                    {
                        continue;
                    }

                    property.SetValueFromString(variable.GetVariableName(), designerInfoService?.ExpressionLanguage ?? ExpressionLanguage.VisualBasic);
                    // Stops at the first match, so the order of variables in scope decides which
                    // one is used; a property with no match is left unchanged.
                    break;
                }
            }
        }

        #endregion
    }
}
