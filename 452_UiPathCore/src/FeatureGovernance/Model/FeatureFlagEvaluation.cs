/*
 * An evaluation with an explicit name and enabled state, marked neither defaulted nor unknown.
 */
namespace UiPath.Core.FeatureGovernance.Model
{
    public sealed class FeatureFlagEvaluation : BaseFeatureFlagEvaluation
    {
        public FeatureFlagEvaluation(string featureFlagName, bool isFeatureEnabled)
        {
            FeatureFlagName = featureFlagName;
            IsEnabled = isFeatureEnabled;
        }
    }
}
