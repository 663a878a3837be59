/*
 * Passes a value that DateTime.TryParse accepts under the current culture, so the accepted formats
 * vary by culture; a missing value fails.
 */
using System;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class IsDateExecutor : IRuleExecutor
    {
        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return DateTime.TryParse(value, out _);
        }
    }
}
