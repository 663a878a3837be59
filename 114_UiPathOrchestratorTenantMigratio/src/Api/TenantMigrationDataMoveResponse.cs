using Newtonsoft.Json;

namespace UiPath.Orchestrator.TenantMigrations.Api;

/// <summary>
/// The end of a data move: its checksum on success, the reason on failure.
/// </summary>
public class TenantMigrationDataMoveResponse : TenantMigrationResponse
{
    [JsonProperty("dataVerificationChecksum")]
    public string DataVerificationChecksum { get; set; }

    public static TenantMigrationDataMoveResponse Successful(string dataChecksum) => new()
    {
        DataVerificationChecksum = dataChecksum,
        Status = TenantMigrationRequestStatus.Completed,
        Success = true
    };

    public static TenantMigrationDataMoveResponse Failure(string error) => new()
    {
        Status = TenantMigrationRequestStatus.Completed,
        Success = false,
        Reason = error
    };
}
