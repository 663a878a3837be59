/*
 * Marks an action as Literal, which is the default, or Expression.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public enum ExpressionActionType
    {
        Literal,
        Expression
    }
}
