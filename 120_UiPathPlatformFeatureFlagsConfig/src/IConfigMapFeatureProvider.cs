namespace UiPath.Platform.FeatureFlags.ConfigMap
{
    /// <summary>
    /// Feature flags kept in a config map: UiPathFeatureFlagProvider asks it first for every key
    /// that it holds.
    /// </summary>
    public interface IConfigMapFeatureProvider : IFeatureProvider
    {
        bool HasFeatureFlag(string key);

        int GetInt(string key, RequestSegmentationOptions requestOptions, int defaultValue);

        string GetJson(string key, RequestSegmentationOptions requestOptions, string defaultValue);
    }
}
