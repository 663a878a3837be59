/*
 * Contract that tries to turn a property value into expression text in the given expression
 * language.
 */
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets
{
    public interface IPropertyValueSerializer
    {
        bool TrySerializeAsExpression(object value, ExpressionLanguage expressionLanguage, out string result);
    }
}
