namespace UiPath.Platform.FeatureFlags.ConfigMap.Models;

using Newtonsoft.Json;

using UiPath.Platform.FeatureFlags.ConfigMap.Converters;

/// Enum used to identify the feature flag type.
public enum UiPathFeatureFlagKind
{
    /// Bool feature flag.
    Bool,

    /// Int feature flag.
    Int,

    /// String feature flag.
    String,

    /// Json feature flag.
    Json
}
