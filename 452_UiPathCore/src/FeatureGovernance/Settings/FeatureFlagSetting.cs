/*
 * One registered flag: its lookup key, and the value used when the flag is defaulted.
 */
namespace UiPath.Core.FeatureGovernance.Settings
{
    public class FeatureFlagSetting
    {
        public string FeatureFlagKey { get; set; }
        public bool DefaultValue { get; set; }
    }
}
