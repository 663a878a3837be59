/*
 * Passes a field value that contains the configured text anywhere; a missing value fails.
 * String.Contains compares ordinally, so case must match exactly.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class ContainsRuleExecutor : IRuleExecutor
    {
        private readonly string _pattern;

        public ContainsRuleExecutor(string contains)
        {
            _pattern = contains;
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return value.Contains(_pattern);
        }
    }
}
