/*
 * Holds three feature-flag client settings read from JSON with Newtonsoft. Each property gets its
 * constant default from its initializer, and also from DefaultValueHandling.Populate when the JSON
 * key is missing. IsEmptyOrDefault tells whether all three still hold those defaults.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class LaunchDarklyConfiguration
{
    private const bool EnabledDefaultValue = false;
    private const string SdkKeyDefaultValue = null;
    private const bool AllAttributesPrivateDefaultValue = false;

    /// <summary>
    /// SdkKey is SdkKeyDefaultValue is a constant pattern against null, so a key set to an empty
    /// string already counts as configured.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        return !Enabled
               && SdkKey is SdkKeyDefaultValue
               && !AllAttributesPrivate;
    }

    [JsonProperty(nameof(Enabled), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnabledDefaultValue)]
    public bool Enabled { get; set; } = EnabledDefaultValue;

    [JsonProperty(nameof(SdkKey), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(SdkKeyDefaultValue)]
    public string SdkKey { get; set; } = SdkKeyDefaultValue;

    [JsonProperty(nameof(AllAttributesPrivate), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(AllAttributesPrivateDefaultValue)]
    public bool AllAttributesPrivate { get; set; } = AllAttributesPrivateDefaultValue;
}
