/*
 * Holds settings for AI-backed insight runs: a required model name, plus retry and timing limits
 * that default to 3 retries, a 7200-second execution timeout and a 60-second start duration.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class InsightsConfiguration
{
    private const int MaxRetriesCountDefaultValue = 3;
    private const int ExecutionTimeoutInSecondsDefaultValue = 7200; // 2h
    private const int ExecutionStartDurationInSecondsDefaultValue = 60; // 1m

    /// <summary>
    /// Required.Always makes Json.NET throw when this key is missing from the JSON, even though the
    /// other settings fall back to defaults.
    /// </summary>
    [JsonProperty(nameof(AIModelName), DefaultValueHandling = DefaultValueHandling.Populate, Required = Required.Always)]
    public string AIModelName { get; set; }

    /// <summary>
    /// True only when all three limits hold their defaults and no model name is set.
    /// </summary>
    public bool IsEmptyOrDefault() => MaxRetriesCount == 3 && ExecutionTimeoutInSeconds == ExecutionTimeoutInSecondsDefaultValue && ExecutionStartDurationInSeconds == ExecutionStartDurationInSecondsDefaultValue && AIModelName is null;

    [JsonProperty(nameof(MaxRetriesCount), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(MaxRetriesCountDefaultValue)]
    public int MaxRetriesCount { get; set; } = MaxRetriesCountDefaultValue;

    [JsonProperty(nameof(ExecutionTimeoutInSeconds), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ExecutionTimeoutInSecondsDefaultValue)]
    public int ExecutionTimeoutInSeconds { get; set; } = ExecutionTimeoutInSecondsDefaultValue;

    [JsonProperty(nameof(ExecutionStartDurationInSeconds), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ExecutionStartDurationInSecondsDefaultValue)]
    public int ExecutionStartDurationInSeconds { get; set; } = ExecutionStartDurationInSecondsDefaultValue;
}
