/*
 * Deprecated endpoint group whose JSON keys are PascalCase, unlike the camelCase keys of the other
 * sections.
 */
using System;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

[Obsolete("Use BasicConfigurationDto instead")]
public class EndpointsDto
{
    [JsonProperty("AuthLocation")]
    public string AuthLocation { get; set; }

    [JsonProperty("TaskCaptureEndpoint")]
    public string TaskCaptureEndpoint { get; set; }

    [JsonProperty("SwaggerEndpoint")]
    public string SwaggerEndpoint { get; set; }
}
