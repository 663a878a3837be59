/*
 * Reacts to designer model changes: when an item is added to a collection, empty branches are
 * filled with new Sequence activities. An If gets a Sequence in Then and in Else if those are
 * null. A Switch<T> gets one as its Default. A case added to a Switch's case dictionary gets one
 * as its value. Only CollectionItemAdded events are handled.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Activities.Presentation.Services;
using System.Activities.Statements;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal class AddSequenceToCommonActivitiesBehavior : ModelService_ModelChangedBehavior
    {
        private const string SwitchDefaultPropertyName = "Default";
        private const string SwitchCaseValuePropertyName = "Value";

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            if (contextObject.ModelChangeInfo.ModelChangeType == ModelChangeType.CollectionItemAdded)
            {
                ModelItem item = contextObject.ModelChangeInfo.Value;
                if (item == null)
                {
                    return;
                }

                // The If is edited directly on the activity instance instead of through its model
                // properties.
                if (item.GetCurrentValue() is If ifActivity)
                {
                    InsertSequenceInIfActivity(ifActivity);
                    return;
                }

                var itemType = item.ItemType;
                if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(Switch<>))
                {
                    InsertSequenceInDefaultSwitchCase(item);

                    return;
                }

                // A case matches when the item's grandparent is a ModelItemDictionary and that
                // dictionary's parent is a Switch<T>.
                var itemGrandparentType = item.Parent?.Parent?.Parent?.ItemType;
                if (itemGrandparentType != null &&
                    itemGrandparentType.IsGenericType &&
                    itemGrandparentType.GetGenericTypeDefinition() == typeof(Switch<>) &&
                    item.Parent.Parent is ModelItemDictionary)
                {
                    InsertSequenceInSwitchCase(item);
                } 
            }
        }

        private void InsertSequenceInSwitchCase(ModelItem caseItem)
        {
            // Nothing happens when the case has no Value property, and a Sequence is added only
            // when the current value is null, so existing case bodies are kept.
            if (caseItem.Properties[SwitchCaseValuePropertyName] == null)
            {
                return;
            }

            if (caseItem.Properties[SwitchCaseValuePropertyName].Value == null)
            {
                using (var edit = caseItem.BeginEdit())
                {
                    // The assignment is made inside an edit scope that is completed, so it is
                    // committed as a single edit.
                    caseItem.Properties[SwitchCaseValuePropertyName].ComputedValue = new Sequence();
                    edit.Complete();
                }
            }
        }

        private void InsertSequenceInDefaultSwitchCase(ModelItem switchItem)
        {
            if (switchItem.Properties[SwitchDefaultPropertyName]?.Value == null)
            {
                using (var edit = switchItem.BeginEdit())
                {
                    // The handler is subscribed before Default is set so that it sees the
                    // PropertyChanged that this assignment raises.
                    switchItem.PropertyChanged += OnSwitchPropertyChanged;

                    switchItem.Properties[SwitchDefaultPropertyName].SetValue(new Sequence());
                    edit.Complete();
                }
            }
        }

        private static void OnSwitchPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != SwitchDefaultPropertyName)
            {
                return;
            }

            var switchItem = (ModelItem)sender;
            // The handler unsubscribes itself on the first Default change, so it runs only once
            // per subscription.
            switchItem.PropertyChanged -= OnSwitchPropertyChanged;

            var sequenceItem = switchItem.Properties[SwitchDefaultPropertyName].Value;
            var view = sequenceItem.GetEditingContext().Services.GetService<ViewService>()?.GetView(sequenceItem);
        }

        /// <summary>
        /// Only branches that are null are replaced; existing Then and Else bodies stay as they
        /// are.
        /// </summary>
        private void InsertSequenceInIfActivity(If ifActivity)
        {
            if (ifActivity.Then == null)
            {
                ifActivity.Then = new Sequence();
            }

            if (ifActivity.Else == null)
            {
                ifActivity.Else = new Sequence();
            }
        }
    }
}
