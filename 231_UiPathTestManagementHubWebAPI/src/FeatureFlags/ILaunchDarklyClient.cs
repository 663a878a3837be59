/*
 * Contract handing out a LaunchDarkly server SDK client instance.
 */
using LaunchDarkly.Sdk.Server.Interfaces;

namespace UiPath.TestManagementHub.WebAPI.FeatureFlags;

public interface ILaunchDarklyClient
{
    ILdClient GetClient();
}
