/*
 * Contract for reading a boolean flag by key, given a default value.
 */
namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    public interface ILaunchDarklyClient
    {
        bool BoolVariation(string key, bool defaultValue);
    }
}
