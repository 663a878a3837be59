/*
 * Reads an optional Tags array. A null value is skipped on both read and write.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class MigrationConfiguration
{
    [JsonProperty("Tags", NullValueHandling = NullValueHandling.Ignore)]
    public string[] Tags { get; set; }
}
