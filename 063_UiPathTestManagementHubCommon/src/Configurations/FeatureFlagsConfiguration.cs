using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "FeatureFlags" section. Its flags are kept as read, so a settings file written back keeps
/// them; with none, the section counts as empty.
/// </summary>
public class FeatureFlagsConfiguration
{
    [JsonExtensionData]
    public IDictionary<string, JToken> Flags { get; set; } = new Dictionary<string, JToken>();

    public bool IsEmptyOrDefault() => Flags == null || Flags.Count == 0;
}
