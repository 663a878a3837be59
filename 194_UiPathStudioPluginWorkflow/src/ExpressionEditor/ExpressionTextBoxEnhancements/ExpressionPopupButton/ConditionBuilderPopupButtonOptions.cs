/*
 * Returns one fixed menu for values edited inside the condition builder. The property's type plays
 * no part here. Only its metadata is read, and a "DisableExternalTools" key hides the external
 * tools. The menu offers the text composer, numeric editor, date picker and offset picker. It
 * leaves out the condition builder itself, the time span and color pickers, the advanced editor
 * and save-for-later.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ConditionBuilderPopupButtonOptions : IExpressionPopupButtonOptions
    {
        /// <summary>
        /// Unlike the business options, there is no Argument type guard, so every property gets
        /// this same set.
        /// </summary>
        public ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property)
        {
            return new ExpressionEditorMenuOptions
            {
                ShowContextItems = true,
                ShowAdvancedEditor = false,
                ShowClear = true,
                ShowTextComposer = true,
                ShowConditionBuilder = false,
                ShowNumericEditor = true,
                ShowDateTimePicker = true,
                ShowTimeSpanPicker = false,
                ShowOffSetPicker = true,
                ShowColorPicker = false,

                // Save
                ShowCreateVariable = false,
                ShowUseSavedValues = true,
                ShowSaveForLater = false,

                // Tools
                ShowVariables = true,
                HideDynamicValues = false,

                ShowExternalTools = !MetadataInfoUtils.GetMetadata(property).Any(kvp => kvp.Key == "DisableExternalTools"),
                Location = ExpressionEditorMenuLocation.ConditionBuilder
            };
        }
    }
}
