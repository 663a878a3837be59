namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// A service that is switched on by the named feature flag.
/// </summary>
public interface IUnderFeatureFlag
{
    bool IsFeatureFlagEnabled { get; }

    string FeatureFlag { get; }
}
