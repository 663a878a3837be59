/*
 * Marks an expression type that carries its own popup button options provider.
 */
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public interface IExpresionWithCustomOptionProvider
    {
        IExpressionPopupButtonOptions Provider { get; }
    }
}
