/*
 * Creates condition view models, either empty or from left and right operands and an Operator.
 */
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public interface IConditionViewModelFactory
    {
        ConditionViewModel Create();

        ConditionViewModel Create(string left, string right, Operator op);
    }
}
