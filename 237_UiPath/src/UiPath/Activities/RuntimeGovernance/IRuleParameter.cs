/*
 * Describes one rule parameter as a key, a string value and a use-default flag.
 */
namespace UiPath.Activities.RuntimeGovernance
{
    public interface IRuleParameter
    {
        string Key { get; }
        string Value { get; }
        bool UseDefault { get; }
    }
}
