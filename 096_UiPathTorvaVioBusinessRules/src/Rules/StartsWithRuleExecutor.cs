/*
 * Passes a value that begins with the configured text; a missing value fails.
 * String.StartsWith(string) compares using the current culture, not ordinally.
 */
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class StartsWithRuleExecutor : IRuleExecutor
    {
        private readonly string _pattern;

        public StartsWithRuleExecutor(string startsWith)
        {
            _pattern = startsWith;
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return value.StartsWith(_pattern);
        }
    }
}
