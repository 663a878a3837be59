/*
 * An evaluation built from configuration alone: the setting's key becomes the name, its default
 * value becomes the enabled state, and the evaluation is marked defaulted.
 */
using UiPath.Core.FeatureGovernance.Definition;
using UiPath.Core.FeatureGovernance.Settings;

namespace UiPath.Core.FeatureGovernance.Model
{
    public sealed class DefaultFeatureFlagEvaluation : BaseFeatureFlagEvaluation
    {
        public DefaultFeatureFlagEvaluation(FeatureFlagSetting featureFlagSetting)
        {
            FeatureFlagName = featureFlagSetting.FeatureFlagKey;
            IsEnabled = featureFlagSetting.DefaultValue;
            IsDefaulted = true;
        }
    }
}
