/*
 * Contract for feature governance configuration; it exposes concrete settings classes rather than
 * interfaces, so implementers must use those types.
 */
using System.Collections.Generic;
using UiPath.Core.Caching;

namespace UiPath.Core.FeatureGovernance.Settings
{
    public interface IFeatureGovernanceSettings
    {
        string FeatureProvider { get; set; }
        CacheExpirySettings CacheExpirySettings { get; set; }
        LaunchDarklySettings LaunchDarklySettings { get; set; }
        IEnumerable<FeatureFlagSetting> FeatureFlagSettings { get; set; }
    }
}
