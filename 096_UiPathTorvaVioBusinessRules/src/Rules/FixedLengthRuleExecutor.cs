/*
 * Passes a value whose character count equals a length parsed once from the rule text with the
 * invariant culture; a missing value fails.
 */
using System;
using System.Globalization;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class FixedLengthRuleExecutor : IRuleExecutor
    {
        private readonly double _lenght;

        public FixedLengthRuleExecutor(string pattern)
        {
            // Any conversion failure becomes an ArgumentException naming the text, e.g. "ten"; the
            // original exception is not kept.
            try
            {
                _lenght = Convert.ToDouble(pattern, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ArgumentException("Value " + pattern + " is invalid for FixedLength rule");
            }
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return value.Length == _lenght;
        }
    }
}
