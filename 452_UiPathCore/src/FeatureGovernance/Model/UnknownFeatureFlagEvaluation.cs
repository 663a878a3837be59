/*
 * The evaluation returned for an unregistered flag: it has an empty name, is disabled and is
 * marked unknown.
 */
namespace UiPath.Core.FeatureGovernance.Model
{
    public sealed class UnknownFeatureFlagEvaluation : BaseFeatureFlagEvaluation
    {
        public UnknownFeatureFlagEvaluation()
        {
            FeatureFlagName = string.Empty;
            IsEnabled = false;
            IsUnknown = true;
        }
    }
}
