/*
 * Reacts to items added to a collection in the designer model. A new activity without an activity
 * id has each of its writable, browsable InArgument properties bound to the name of the first
 * in-scope variable with a fitting type. Only arguments whose inner type is not primitive, string
 * or object take part. Other change kinds and null values are ignored.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    /// <summary>
    /// Sets the value of an activity property when the activity is dropped inside another activity
    /// Each InArgument (of appropriate type) is matched with the first Variable of compatible type
    /// </summary>
    internal class SetPropertyValuesBasedOnContextBehavior : ModelService_ModelChangedBehavior
    {
        public override void Execute(IDesignerOwner designerOwner, System.Activities.Presentation.Services.ModelChangedEventArgs contextObject)
        {
            // Only additions are handled, so edits to activities already placed leave their
            // properties untouched.
            if (contextObject.ModelChangeInfo.ModelChangeType != System.Activities.Presentation.Services.ModelChangeType.CollectionItemAdded)
            {
                return;
            }

            var activityItem = contextObject.ModelChangeInfo.Value;

            if (activityItem == null)
            {
                return;
            }

            //this will filter passthroughs and detach events
            if (activityItem.GetActivityId() != null)
            {
                return;
            }

            var variablesInScope = activityItem.GetVariablesInScope();
            MatchVariablesToActivityProperties(activityItem, variablesInScope);
        }

        private static void MatchVariablesToActivityProperties(ModelItem activityItem, System.Collections.Generic.IEnumerable<ModelItem> variablesInScope)
        {
            // for each property that inherits from argument and is browsable
            foreach (var property in activityItem.Properties)
            {
                // Arguments whose inner type cannot be resolved are skipped. So are primitive,
                // string and object arguments, which leaves only more specific types such as
                // classes and interfaces to be bound.
                if (!property.IsBrowsable
                    || property.IsReadOnly
                    || !typeof(InArgument).IsAssignableFrom(property.PropertyType)
                    || !property.TryGetArgumentInnerType(out var argType)
                    || argType.IsPrimitive
                    || argType == typeof(string)
                    || argType == typeof(object))
                {
                    continue;
                }
                
                foreach (var varItem in variablesInScope)
                {
                    // The variable's type is its first generic argument, for example T for
                    // Variable<T>. A non-generic item yields null and is skipped.
                    var varType = varItem.ItemType.GenericTypeArguments.FirstOrDefault();
                    if (varType == null
                        || !argType.IsAssignableFrom(varType)
                        || argType.IsInterface && !argType.Equals(varType))
                    {
                        continue;
                    }
                    
                    property.SetValueFromString(ModelItemHelper.GetVariableName(varItem), null, null);
                    // Stops at the first compatible variable, so the order of variablesInScope
                    // decides which one is bound.
                    break;
                }
            }
        }
    }
}
