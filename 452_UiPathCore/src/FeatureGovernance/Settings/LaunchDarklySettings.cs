/*
 * LaunchDarkly options whose timeout and probe interval default to the FeatureDefaults values 5000
 * and 300, in milliseconds by the property names, unless configuration overrides them.
 */
using UiPath.Core.FeatureGovernance.Constants;

namespace UiPath.Core.FeatureGovernance.Settings
{
    public class LaunchDarklySettings : ILaunchDarklySettings
    {
        public string SdkKey { get; set; }
        public string ProjectName { get; set; }
        public int InitializationTimeoutInMS { get; set; } = FeatureDefaults.InitializationTimeout;
        public int InitializationProbeIntervalInMS { get; set; } = FeatureDefaults.InitializationProbeInterval;
    }
}
