/*
 * A closed set of feature provider kinds, each keyed by its own field name; the protected
 * constructor limits new values to this class or its subclasses.
 */
using UiPath.SharedKernel.ValueObjects;

namespace UiPath.Core.FeatureGovernance.Settings
{
    public class FeatureProviderType : EnumValueObject<FeatureProviderType>
    {
        public static readonly FeatureProviderType Default = new FeatureProviderType(nameof(Default));
        public static readonly FeatureProviderType LaunchDarkly = new FeatureProviderType(nameof(LaunchDarkly));

        protected FeatureProviderType(string key) : base(key)
        {
        }
    }
}
