/*
 * Inline property editor whose template is the OCREngineLanguageCombobox entry from the shared
 * editor resources.
 */
using System.Activities.Presentation.PropertyEditing;

namespace UiPath.Core.Activities.Design
{
    internal class OCREngineLanguageComboboxEditor : PropertyValueEditor
    {
        public OCREngineLanguageComboboxEditor()
        {
            this.InlineEditorTemplate = EditorResources.GetResources()["OCREngineLanguageCombobox"] as System.Windows.DataTemplate;
        }
    }
}
