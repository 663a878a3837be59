/*
 * A dialog-style property value editor. Its inline look is the EnumPropertyEditorTemplate entry
 * from the shared editor resources, and its dialog opens the expression editor on the edited
 * value, using the expression that EnumUtils.GetExpression builds from a new EnumService.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using UiPath.Shared.Activities.Design.Controls.ExpressionEditor;
using UiPath.Shared.Activities.Design.Services;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Shared.Activities.Design.Editors
{
    public class EnumPropertyEditor : DialogPropertyValueEditor
    {
        public EnumPropertyEditor()
        {
            InlineEditorTemplate = (DataTemplate)SharedEditorResources.GetResources()["EnumPropertyEditorTemplate"];
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            ExpressionEditorDialogExtensions.ShowExpressionEditorDialog(propertyValue, EnumUtils.GetExpression(new EnumService()));
        }
    }
}
