/*
 * A regex rule whose null pattern defaults to digits with an optional decimal part, e.g. "12.5".
 */
namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class IsNumericRuleExecutor : RegexRuleExecutor
    {
        public IsNumericRuleExecutor(string numericFormatRegex)
            : base(numericFormatRegex ?? @"^\d+(\.\d+)?$")
        {
        }
    }
}
