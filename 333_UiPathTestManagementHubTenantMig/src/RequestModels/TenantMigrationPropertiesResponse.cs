/*
 * Wraps peer properties under the JSON key "properties". The dictionary starts empty rather than
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationPropertiesResponse
{
    [JsonProperty("properties")] public Dictionary<string, string> Properties { get; set; } = new();
}
