/*
 * LaunchDarkly client options: the SDK key, the project name, and the initialization timeout and
 * probe interval in milliseconds.
 */
namespace UiPath.Core.FeatureGovernance.Settings
{
    public interface ILaunchDarklySettings
    {
        string SdkKey { get; set; }
        string ProjectName { get; set; }
        int InitializationTimeoutInMS { get; set; }
        int InitializationProbeIntervalInMS { get; set; }
    }
}
