/*
 * Computes menu options specific to one model property, so the popup menu can differ from property
 * to property.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.DataManager;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IExpressionPopupButtonOptions
    {
        ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property);
    }
}
