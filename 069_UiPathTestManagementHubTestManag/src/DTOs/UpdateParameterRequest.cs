/*
 * Request updating a parameter's name, default value and hint, bound to camelCase JSON names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateParameterRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("defaultValue")]
    public string DefaultValue { get; set; }

    [JsonProperty("hint")]
    public string Hint { get; set; }
}
