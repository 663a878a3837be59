/*
 * Immutable settings for ArgumentToStringViewResolved: UseWildcard swaps unresolved variables for
 * WildcardValue, which falls back to "*" when null.
 */
namespace UiPath.MobileAutomation.Models
{
    internal class MissingVariableOptions
    {
        public MissingVariableOptions(bool useWildcard, string wildcardValue = null)
        {
            UseWildcard = useWildcard;
            WildcardValue = wildcardValue;
        }

        public bool UseWildcard { get; }
        public string WildcardValue { get; }
    }
}
