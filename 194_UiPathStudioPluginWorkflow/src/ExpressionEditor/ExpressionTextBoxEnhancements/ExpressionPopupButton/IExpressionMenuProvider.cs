/*
 * Supplies the expression popup's content: nested menu items whose actions go through the given
 * callbacks, and auto-complete options for a variable, member and member argument. Both are shaped
 * by the menu options and the editor wrapper.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IExpressionMenuProvider
    {
        IEnumerable<NestedMenuItem> GetMenuItems(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks);

        IEnumerable<AutoCompleteOption> GetAutoCompleteOptions(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, string variableName, string memberName, string memberNameArgument);
    }
}
