namespace UiPath.Platform.FeatureFlags.ConfigMap
{
    public class ConfigMapProviderOptions
    {
        /// <summary>
        /// The LaunchDarkly flag that, when true for a request, makes UiPathFeatureFlagProvider skip
        /// the config map.
        /// </summary>
        public string SkipConfigMapProviderFeatureKey { get; set; } = "ForceLaunchDarkly";

        /// <summary>
        /// A JSON file, or a folder of JSON files (the mounted config map); each holds one flag or
        /// an array of flags.
        /// </summary>
        public string? Path { get; set; }
    }
}
