/*
 * Bindable feature governance configuration: the provider name, cache expiry, LaunchDarkly
 * options, and the flag registry that DefaultFeatureService reads through IOptions.
 */
using System.Collections.Generic;
using UiPath.Core.Caching;

namespace UiPath.Core.FeatureGovernance.Settings
{
    public class FeatureGovernanceSettings : IFeatureGovernanceSettings
    {
        public string FeatureProvider { get; set; }
        public CacheExpirySettings CacheExpirySettings { get; set; }
        public LaunchDarklySettings LaunchDarklySettings { get; set; }
        public IEnumerable<FeatureFlagSetting> FeatureFlagSettings { get; set; }
    }
}
