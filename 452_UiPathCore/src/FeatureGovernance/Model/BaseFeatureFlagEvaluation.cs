/*
 * Settable base that implements the evaluation contract; the sealed subclasses preset its fields
 * in their constructors.
 */
using UiPath.Core.FeatureGovernance.Definition;

namespace UiPath.Core.FeatureGovernance.Model
{
    public class BaseFeatureFlagEvaluation : IFeatureFlagEvaluation
    {
        public string FeatureFlagName { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDefaulted { get; set; }
        public bool IsUnknown { get; set; }
    }
}
