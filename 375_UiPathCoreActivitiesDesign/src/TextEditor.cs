/*
 * Provides a property grid editor for text properties. Its inline template comes from the shared
 * editor resources, and its dialog button opens TextEditorDialog inside an editing scope on the
 * owning activity.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using PropertyEditing = System.Activities.Presentation.PropertyEditing;


namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Basic editor that could be used for any text property
    /// </summary>
    class TextEditor : PropertyEditing.DialogPropertyValueEditor
    {
        public TextEditor()
        {
            this.InlineEditorTemplate = (System.Windows.DataTemplate)EditorResources.GetResources()["TextEditorTemplate"];
        }

        public override void ShowDialog(PropertyEditing.PropertyValue propertyValue,
                                        System.Windows.IInputElement commandSource)
        {
            // An exception from finding the owner or from running the dialog is caught here and
            // ends the edit without a message.
            try
            {
                var converter = new ModelPropertyEntryToOwnerActivityConverter();
                ModelItem ownerActivity = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;

                // Groups every change the dialog makes into one scope: OK commits them as a single
                // edit, and cancel reverts them.
                using (ModelEditingScope editingScope = ownerActivity.BeginEdit())
                {
                    TextEditorDialog dialog = new TextEditorDialog(ownerActivity);
                    if (dialog.ShowOkCancel())
                    {
                        editingScope.Complete();
                    }
                    else
                    {
                        editingScope.Revert();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
