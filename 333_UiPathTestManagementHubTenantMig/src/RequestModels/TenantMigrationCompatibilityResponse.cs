/*
 * Adds a compatibility checksum to the base response. Both factories set Status to Completed, so
 * success and failure differ only in the Success flag.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationCompatibilityResponse : TenantMigrationResponse
{
    [JsonProperty("compatibilityChecksum")]
    public string CompatibilityChecksum { get; private set; }

    public static TenantMigrationCompatibilityResponse Successful(string checksum)
    {
        return new TenantMigrationCompatibilityResponse
        {
            CompatibilityChecksum = checksum,
            Status = TenantMigrationRequestStatus.Completed,
            Success = true
        };
    }

    /// <summary>
    /// The error text goes into Reason, inherited from the base response.
    /// </summary>
    public static TenantMigrationCompatibilityResponse Failure(string error)
    {
        return new TenantMigrationCompatibilityResponse
        {
            Status = TenantMigrationRequestStatus.Completed,
            Success = false,
            Reason = error
        };
    }
}
