/*
 * Describes an LLM gateway: its base address, default model name, retry limit and the list of
 * models it offers. All four properties are marked Required.Always, so deserialization fails when
 * any key is missing. GetAIModelByName searches that list, and IsEmptyOrDefault checks for an
 * untouched instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.Common.Configurations;

public class LlmGatewayConfiguration
{
    private const int _maxRetryCount = 2;

    [JsonProperty(nameof(BaseUri), DefaultValueHandling = DefaultValueHandling.Populate, Required = Required.Always)]
    public string BaseUri { get; set; }

    [JsonProperty(nameof(DefaultAIModelName), DefaultValueHandling = DefaultValueHandling.Populate,
        Required = Required.Always)]
    public string DefaultAIModelName { get; set; }

    [JsonProperty(nameof(MaxRetryCount), DefaultValueHandling = DefaultValueHandling.Populate,
        Required = Required.Always)]
    [DefaultValue(_maxRetryCount)]
    public int MaxRetryCount { get; set; } = _maxRetryCount;

    [JsonProperty(nameof(Models), DefaultValueHandling = DefaultValueHandling.Populate, Required = Required.Always)]
    public List<AIModelDto> Models { get; set; } = [];

    /// <summary>
    /// Returns the first model whose Name is an exact, case-sensitive match, or the default value
    /// when none matches. Later duplicates are never returned.
    /// </summary>
    public AIModelDto GetAIModelByName(string name) => Models.Find(model => model.Name == name);

    public bool IsEmptyOrDefault() =>
        BaseUri == null 
        && DefaultAIModelName == null 
        && MaxRetryCount == _maxRetryCount
        && Models.Count == 0;
}
