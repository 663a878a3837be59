/*
 * Builds a menu factory context from the menu options and the model property the menu targets.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IMenuFactoryContextFactory
    {
        IMenuFactoryContext GetContextFor(ExpressionEditorMenuOptions options, ModelProperty property);
    }
}
