namespace UiPath.Platform.FeatureFlags.LaunchDarkly;

/// <summary>
/// Feature flags served by LaunchDarkly. The client for that service is not part of these
/// sources: the host hands an implementation to UiPathFeatureFlagProvider.
/// </summary>
public interface ILaunchDarklyFeatureProvider : IFeatureProvider
{
    int GetInt(string key, RequestSegmentationOptions requestOptions, int defaultValue);

    string GetJson(string key, RequestSegmentationOptions requestOptions, string defaultValue);
}
