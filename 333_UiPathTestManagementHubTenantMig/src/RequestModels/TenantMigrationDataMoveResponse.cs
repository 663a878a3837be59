/*
 * Extends the base response with a data verification checksum. It has three outcomes: Completed
 * with a checksum, Scheduled with no checksum, and Completed with a failure reason.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationDataMoveResponse : TenantMigrationResponse
{
    [JsonProperty("dataVerificationChecksum")]
    public string DataVerificationChecksum { get; private set; }

    public static TenantMigrationDataMoveResponse Successful(string dataChecksum)
    {
        return new TenantMigrationDataMoveResponse
        {
            DataVerificationChecksum = dataChecksum,
            Status = TenantMigrationRequestStatus.Completed,
            Success = true
        };
    }

    /// <summary>
    /// Success is true while Status is Scheduled, so callers must check Status before they read
    /// DataVerificationChecksum.
    /// </summary>
    public static TenantMigrationDataMoveResponse Scheduled()
    {
        return new TenantMigrationDataMoveResponse
        {
            Status = TenantMigrationRequestStatus.Scheduled,
            Success = true
        };
    }

    public static TenantMigrationDataMoveResponse Failure(string error)
    {
        return new TenantMigrationDataMoveResponse
        {
            Status = TenantMigrationRequestStatus.Completed,
            Success = false,
            Reason = error
        };
    }
}
