/*
 * Holds two integer request limits read from the applicationConfiguration JSON section; a missing
 * key deserializes to zero.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class ApplicationConfigurationDto
{
    [JsonProperty("maxObjectCountPerRequest")]
    public int MaxObjectCountPerRequest { get; set; }
    [JsonProperty("maxItemCountPerObject")]
    public int MaxItemCountPerObject { get; set; }
}
