/*
 * Returns a fixed set of expression-menu options for the condition builder: saved values,
 * variables, text composer, true/false, numeric, date/time, today and offset pickers are on, while
 * the advanced editor, nested condition builder, time span, color, create-variable, save-for-later
 * and template items are off. Only the external-tools setting depends on the property.
 */
using System.Activities.Presentation.Model;
using System.Linq;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ConditionBuilderPopupButtonOptions : IExpressionPopupButtonOptions
    {
        public ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property)
        {
            // External tools are hidden when any metadata entry on the property has the key
            // "DisableExternalTools"; the property's other metadata is ignored.
            return new ExpressionEditorMenuOptions()
            {
                ShowContextItems = true,
                ShowAdvancedEditor = false,
                ShowClear = true,
                ShowTextComposer = true,
                ShowBlankText = true,
                ShowConditionBuilder = false,
                ShowTrueFalse = true,
                ShowNumericEditor = true,
                ShowDateTimePicker = true,
                ShowToday = true,
                ShowTimeSpanPicker = false,
                ShowOffSetPicker = true,
                ShowColorPicker = false,
                ShowCreateVariable = false,
                ShowUseSavedValues = true,
                ShowSaveForLater = false,
                ShowVariables = true,
                HideDynamicValues = false,
                ShowExternalTools = !MetadataInfoUtils.GetMetadata(property).Any(kvp => kvp.Item1 == "DisableExternalTools"),
                Location = ExpressionEditorMenuLocation.ConditionBuilder,
                ShowTemplateValue = false
            };
        }
    }
}
