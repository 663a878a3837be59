/*
 * Inline property editor whose template is the OCRLanguageCombobox entry from the shared editor
 * resources.
 */
using System.Activities.Presentation.PropertyEditing;

namespace UiPath.Core.Activities.Design
{
    internal class OCRLanguageComboboxEditor : PropertyValueEditor
    {
        public OCRLanguageComboboxEditor()
        {
            this.InlineEditorTemplate = EditorResources.GetResources()["OCRLanguageCombobox"] as System.Windows.DataTemplate;
        }
    }
}
