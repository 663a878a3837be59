/*
 * Converts between expression text and condition view models: TryParse builds a group and reports
 * validity through an out flag, and GetExpression turns a group or a single condition back into
 * text.
 */
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public interface IConditionParser
    {
        ConditionGroupViewModel TryParse(string expression, out bool isValid);

        string GetExpression(ConditionGroupViewModel group);

        string GetExpression(ConditionViewModel condition);
    }
}
