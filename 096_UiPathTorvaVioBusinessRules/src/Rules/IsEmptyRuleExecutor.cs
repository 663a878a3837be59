/*
 * Passes exactly when the field has no value, the inverse of MandatoryRuleExecutor.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    internal class IsEmptyRuleExecutor : IRuleExecutor
    {
        public bool Execute(IFieldContext context)
        {
            return !context.FieldValue.HasValue(out var _);
        }
    }
}
