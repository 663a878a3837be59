/*
 * Describes a rule by its id, enabled flag, default action and read-only parameters keyed by
 * string.
 */
using System.Collections.Generic;

namespace UiPath.Activities.RuntimeGovernance
{
    public interface IRule
    {
        bool IsEnabled { get; }
        string Id { get; }
        RuleActionType DefaultAction { get; }
        IReadOnlyDictionary<string, IRuleParameter> Parameters { get; }
    }
}
