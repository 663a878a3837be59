/*
 * Holds the fields for creating a parameter: its name, the value used when none is supplied, and a
 * hint.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateParameterRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("defaultValue")]
    public string DefaultValue { get; set; }
    
    [JsonProperty("hint")]
    public string Hint { get; set; }
}
