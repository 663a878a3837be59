/*
 * Property-grid editor that shows an inline template from shared resources and can open a
 * code-editing dialog for the activity that owns the edited property. The dialog runs inside one
 * editing scope on that activity, so confirming keeps all its changes and cancelling rolls them
 * back.
 */
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

namespace UiPath.Core.Activities.Design
{
    internal class CodeEditor : DialogPropertyValueEditor
    {
        public CodeEditor()
        {
            InlineEditorTemplate = (DataTemplate)EditorResources.GetResources()["CodeEditorTemplate"];
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            try
            {
                // The property entry is mapped to its owning activity. A null result, or any
                // exception here or inside the dialog, ends up in the catch below and is dropped.
                ModelItem ownerActivity = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
                ShowDialog(ownerActivity);
            }
            catch
            {
                // Do nothing
            }
        }

        public void ShowDialog(ModelItem ownerActivity)
        {
            using (var modifier = ownerActivity.BeginEdit())
            {
                var dialog = new CodeEditorDialog(ownerActivity);
                var flag = dialog.ShowOkCancel();
                if (flag)
                {
                    modifier.Complete();
                }
                else
                {
                    modifier.Revert();
                }
            }
        }
    }
}
