/*
 * Flags that choose whether a test set clone copies labels and documents; both default to false.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CloneTestSetRequest
{
    [JsonProperty("labels")]
    public bool Labels { get; set; }

    [JsonProperty("documents")]
    public bool Documents { get; set; }
}
