/*
 * Shows a template inline in the property grid and, on demand, opens the dynamic argument dialog
 * on the dictionary behind the edited property. The dialog's edits are kept or rolled back as a
 * single editing scope.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

namespace UiPath.Form.Activities.Design.Editors
{
    public class ArgumentDictionaryEditor : DialogPropertyValueEditor
    {
        /// <summary>
        /// Looked up once for the type by key from a fresh EditorTemplates instance.
        /// </summary>
        private static DataTemplate EditorTemplate = (DataTemplate)new EditorTemplates()["ArgumentDictionaryEditor"];
        public ArgumentDictionaryEditor()
        {
            InlineEditorTemplate = EditorTemplate;
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var propertyName = propertyValue.ParentProperty.PropertyName;
            // Resolves the activity that owns the edited property as a ModelItem, so its
            // dictionary, editing context and view can be used.
            var argument = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;

            var designerOptions = new DynamicArgumentDesignerOptions
            {
                Title = propertyValue.ParentProperty.DisplayName
            };
            var dictionaryItem = argument.Properties[propertyName].Dictionary;

            // Every change made in the dialog goes into this scope: Complete keeps them all on OK,
            // and Revert restores the dictionary on cancel.
            using (var editingScope = dictionaryItem.BeginEdit(propertyName + "Editing"))
            {
                if (DynamicArgumentDialog.ShowDialog(argument, dictionaryItem, argument.GetEditingContext(), argument.View, designerOptions))
                {
                    editingScope.Complete();
                }
                else
                {
                    editingScope.Revert();
                }
            }
        }
    }
}
