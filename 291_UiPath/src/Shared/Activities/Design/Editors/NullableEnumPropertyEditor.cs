using System.Activities.Presentation.PropertyEditing;
using System.Windows;

namespace UiPath.Shared.Activities.Design.Editors
{
    /// <summary>
    /// Picks a nullable enum property's value from its members, or leaves it unset (the empty
    /// entry), so the activity falls back to its own default.
    /// </summary>
    public class NullableEnumPropertyEditor : PropertyValueEditor
    {
        public NullableEnumPropertyEditor()
        {
            InlineEditorTemplate = (DataTemplate)SharedEditorResources.GetResources()["NullablePropertyEditorTemplate"];
        }
    }
}
