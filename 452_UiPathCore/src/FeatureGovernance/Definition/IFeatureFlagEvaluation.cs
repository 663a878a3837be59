/*
 * One feature flag result: its name, its enabled state, and the defaulted and unknown markers.
 */
namespace UiPath.Core.FeatureGovernance.Definition
{
    public interface IFeatureFlagEvaluation
    {
        string FeatureFlagName { get; }
        bool IsDefaulted { get; }
        bool IsEnabled { get; }
        bool IsUnknown { get; }
    }
}
