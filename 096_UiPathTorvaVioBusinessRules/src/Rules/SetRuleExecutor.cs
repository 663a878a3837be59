/*
 * Passes a value equal to one of the configured set values; a missing value fails.
 * Enumerable.Contains uses default string equality, which is ordinal and case-sensitive.
 */
using System.Linq;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    internal class SetRuleExecutor : IRuleExecutor
    {
        private readonly string[] _setValues;

        public SetRuleExecutor(string[] setValues)
        {
            _setValues = setValues;
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return _setValues.Contains(value);
        }
    }
}
