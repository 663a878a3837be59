/*
 * Supplies the menu options for plain expression fields, with clear, advanced editor and create
 * variable switched on. The property argument is ignored, so every property gets the same options
 * object.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class RegularExpressionPopupButtonOptions : IExpressionPopupButtonOptions
    {
        private readonly ExpressionEditorMenuOptions _options = new ExpressionEditorMenuOptions()
        {
            ShowClear = true,
            ShowAdvancedEditor = true,
            ShowCreateVariable = true
        };

        public ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property)
        {
            return _options;
        }
    }
}
