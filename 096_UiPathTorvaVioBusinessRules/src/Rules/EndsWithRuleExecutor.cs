/*
 * Passes a value that ends with the configured text; a missing value fails.
 * String.EndsWith(string) uses the current culture's comparison, not an ordinal one.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class EndsWithRuleExecutor : IRuleExecutor
    {
        private readonly string _pattern;

        public EndsWithRuleExecutor(string endsWith)
        {
            _pattern = endsWith;
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return value.EndsWith(_pattern);
        }
    }
}
