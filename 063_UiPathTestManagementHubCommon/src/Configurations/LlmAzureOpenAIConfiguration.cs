/*
 * Carries the settings for calling an Azure OpenAI model: three required connection strings and
 * five sampling options with defaults. Newtonsoft fails deserialization when Model, BaseUrl or
 * SecretKey is absent or null. The sampling options fall back to their constants instead.
 * IsEmptyOrDefault tells whether nothing was configured.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class LlmAzureOpenAIConfiguration
{
    private const float TemperatureDefaultValue = 0.7f;
    private const int MaxTokensDefaultValue = 2048;
    private const float NucleusSamplingFactorDefaultValue = 0.95f;
    private const int FrequencyPenaltyDefaultValue = 0;
    private const int PresencePenaltyDefaultValue = 0;

    [JsonProperty(nameof(Model), Required = Required.Always)]
    public string Model { get; set; }

    [JsonProperty(nameof(BaseUrl), Required = Required.Always)]
    public string BaseUrl { get; set; }

    [JsonProperty(nameof(SecretKey), Required = Required.Always)]
    public string SecretKey { get; set; }

    /// <summary>
    /// True only when all three strings are null or empty and each sampling value equals its
    /// constant. The float checks are exact, so a configured Temperature of 0.71 makes the whole
    /// instance non-default.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        return string.IsNullOrEmpty(BaseUrl)
               && string.IsNullOrEmpty(SecretKey)
               && string.IsNullOrEmpty(Model)
               && Temperature == TemperatureDefaultValue
               && MaxTokens == MaxTokensDefaultValue
               && NucleusSamplingFactor == NucleusSamplingFactorDefaultValue
               && FrequencyPenalty == FrequencyPenaltyDefaultValue
               && PresencePenalty == PresencePenaltyDefaultValue;
    }

    [JsonProperty(nameof(Temperature), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(TemperatureDefaultValue)]
    public float Temperature { get; set; } = TemperatureDefaultValue;

    /// <summary>
    /// Unlike the other options, this one uses Include, so a missing key is not filled from
    /// DefaultValue. The initializer still leaves it at 2048, so reading a file without the key
    /// gives the same result.
    /// </summary>
    [JsonProperty(nameof(MaxTokens), DefaultValueHandling = DefaultValueHandling.Include)]
    [DefaultValue(MaxTokensDefaultValue)]
    public int MaxTokens { get; set; } = MaxTokensDefaultValue;

    [JsonProperty(nameof(NucleusSamplingFactor), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(NucleusSamplingFactorDefaultValue)]
    public float NucleusSamplingFactor { get; set; } = NucleusSamplingFactorDefaultValue;

    [JsonProperty(nameof(FrequencyPenalty), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(FrequencyPenaltyDefaultValue)]
    public int FrequencyPenalty { get; set; } = FrequencyPenaltyDefaultValue;

    [JsonProperty(nameof(PresencePenalty), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(PresencePenaltyDefaultValue)]
    public int PresencePenalty { get; set; } = PresencePenaltyDefaultValue;
}
