using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.TenantMigrations.Api;

/// <summary>
/// The answer sent to the migration service's callback; the status goes out as its name.
/// </summary>
public class TenantMigrationResponse
{
    [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
    public TenantMigrationRequestStatus Status { get; set; }

    [JsonProperty("success")]
    public bool Success { get; set; }

    [JsonProperty("reason")]
    public string Reason { get; set; }
}
