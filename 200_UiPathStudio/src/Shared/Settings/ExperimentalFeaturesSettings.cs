using System.Collections.Generic;

namespace UiPath.Studio.Shared.Settings
{
    /// <summary>The user's choices for experimental features, by feature flag name.</summary>
    public class ExperimentalFeaturesSettings
    {
        public Dictionary<string, bool> ExperimentalFeaturesDictionary { get; set; } = new Dictionary<string, bool>();
    }
}
