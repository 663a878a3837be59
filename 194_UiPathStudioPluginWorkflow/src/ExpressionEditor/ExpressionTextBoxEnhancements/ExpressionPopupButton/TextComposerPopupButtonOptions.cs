/*
 * Starts from the business options for the property and turns off the same five entries as the
 * calculation composer. It differs by forcing the target type override to object instead of null.
 * It then places the menu in the text composer.
 */
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class TextComposerPopupButtonOptions : BusinessExpressionPopupButtonOptions
    {
        public TextComposerPopupButtonOptions(IWorkbookApplicationService workbookApplicationService) : base(workbookApplicationService)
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
            options.TargetTypeOverride = typeof(object);
            options.Location = ExpressionEditorMenuLocation.TextComposer;

            return options;
        }
    }
}
