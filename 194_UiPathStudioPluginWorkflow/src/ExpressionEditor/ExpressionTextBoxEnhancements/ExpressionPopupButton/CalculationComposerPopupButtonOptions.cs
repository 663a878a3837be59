/*
 * Starts from the business options for the property. It then turns off the advanced editor,
 * numeric editor, save-for-later, text composer and clear entries, sets the target type override
 * to null, and places the menu in the text composer. Any flag the base left on for that property,
 * such as variables or the other value editors, stays on.
 */
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class CalculationComposerPopupButtonOptions : BusinessExpressionPopupButtonOptions
    {
        public CalculationComposerPopupButtonOptions(IWorkbookApplicationService workbookApplicationService) : base(workbookApplicationService)
        {
        }

        public override ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property)
        {
            var options = base.GetPropertySpecificOptions(property);

            options.ShowAdvancedEditor = false;
            options.ShowNumericEditor = false;
            options.ShowSaveForLater = false;
            options.ShowTextComposer = false;
            options.ShowClear = false;
            options.TargetTypeOverride = null;
            options.Location = ExpressionEditorMenuLocation.TextComposer;

            return options;
        }
    }
}
