using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

namespace UiPath.Callout.Activity.Design.Editors
{
    /// <summary>
    /// Dialog property editor for an argument dictionary: the dynamic argument dialog edits it in
    /// one editing scope, committed on OK and reverted on Cancel.
    /// </summary>
    public class ArgumentDictionaryEditor : DialogPropertyValueEditor
    {
        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var propertyName = propertyValue.ParentProperty.PropertyName;
            var activity = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            var options = new DynamicArgumentDesignerOptions { Title = propertyValue.ParentProperty.DisplayName };
            var dictionaryItem = activity.Properties[propertyName].Dictionary;
            using (var editingScope = dictionaryItem.BeginEdit(propertyName + "Editing"))
            {
                if (DynamicArgumentDialog.ShowDialog(activity, dictionaryItem, activity.GetEditingContext(), activity.View, options))
                    editingScope.Complete();
                else
                    editingScope.Revert();
            }
        }
    }
}
