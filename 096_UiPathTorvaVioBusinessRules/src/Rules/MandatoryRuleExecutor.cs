/*
 * Passes whenever the field value reports a value, so it fails exactly where IsEmptyRuleExecutor
 * passes.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    internal class MandatoryRuleExecutor : IRuleExecutor
    {
        public bool Execute(IFieldContext context)
        {
            var hasValue = context.FieldValue.HasValue(out _);
            return hasValue;
        }
    }
}
