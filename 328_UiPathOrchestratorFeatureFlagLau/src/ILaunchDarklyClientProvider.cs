/*
 * Contract exposing the LaunchDarkly SDK client that flag evaluation runs through.
 */
using LaunchDarkly.Client;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    public interface ILaunchDarklyClientProvider
    {
        LdClient Client { get; }
    }
}
