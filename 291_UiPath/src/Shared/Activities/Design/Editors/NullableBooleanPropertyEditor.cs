using System.Activities.Presentation.PropertyEditing;
using System.Windows;

namespace UiPath.Shared.Activities.Design.Editors
{
    /// <summary>
    /// Sets a nullable boolean property to True or False, or leaves it unset (the empty entry), so
    /// the activity falls back to its own default.
    /// </summary>
    public class NullableBooleanPropertyEditor : PropertyValueEditor
    {
        public NullableBooleanPropertyEditor()
        {
            InlineEditorTemplate = (DataTemplate)SharedEditorResources.GetResources()["NullablePropertyEditorTemplate"];
        }
    }
}
