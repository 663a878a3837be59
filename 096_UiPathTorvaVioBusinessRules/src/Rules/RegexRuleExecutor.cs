/*
 * Passes a value that matches the rule's pattern. The pattern is compiled at construction, so an
 * invalid one throws there. The match is unanchored, so "\d" accepts "a1".
 */
using System.Text.RegularExpressions;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class RegexRuleExecutor : IRuleExecutor
    {
        private readonly Regex _regex;

        public RegexRuleExecutor(string pattern)
        {
            _regex = new Regex(pattern);
        }

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return _regex.IsMatch(value);
        }
    }
}
