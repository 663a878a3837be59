/*
 * Provides a property grid editor for a format provider value. Its inline template comes from the
 * shared editor resources, and its dialog button opens a format selection dialog seeded with the
 * current value and the owning activity's editing context.
 */
using System;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;

namespace UiPath.Core.Activities.Design
{
    public class FormatProviderEditor : DialogPropertyValueEditor
    {
        public FormatProviderEditor()
        {
            this.InlineEditorTemplate = (System.Windows.DataTemplate)EditorResources.GetResources()["FormatProviderEditorTemplate"];
        }

        public override void ShowDialog(PropertyValue propertyValue,
                                        System.Windows.IInputElement commandSource)
        {
            try
            {
                var converter = new ModelPropertyEntryToOwnerActivityConverter();
                // Finds the activity that owns the edited property; the dialog needs its editing
                // context.
                ModelItem ownerActivity = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;

                var dialog = new SetFormatDialog(propertyValue.Value as IFormatProvider, ownerActivity.GetEditingContext());

                if (dialog.ShowOkCancel())
                {
                    // The value is first cleared and then set to the chosen format, so the grid
                    // receives two separate assignments.
                    propertyValue.Value = null;
                    propertyValue.Value = dialog.SelectedFormat;
                }
            }
            catch
            {

            }
        }
    }
}
