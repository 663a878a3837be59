/*
 * Telemetry instrumentation key plus a free-form string-to-string property map, which stays null
 * when the properties key is absent.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class TelemetryConfigurationDto
{
    [JsonProperty("instrumentationKey")]
    public string InstrumentationKey { get; set; }
    [JsonProperty("properties")]
    public IDictionary<string, string> Properties { get; set; }
}
