/*
 * The base result returned by migration operations, with Status serialized as a name such as
 * "Completed". Failure means Status is Completed and Success is false, with Reason set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationResponse
{
    [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
    public TenantMigrationRequestStatus Status { get; set; }

    [JsonProperty("success")]
    public bool Success { get; set; }

    [JsonProperty("reason")]
    public string Reason { get; set; }

    public static TenantMigrationResponse Successful()
    {
        return new TenantMigrationResponse
        {
            Status = TenantMigrationRequestStatus.Completed,
            Success = true
        };
    }

    /// <summary>
    /// Reports that the work was accepted for later. Scheduled is the only factory that sets the
    /// Scheduled status.
    /// </summary>
    public static TenantMigrationResponse Scheduled()
    {
        return new TenantMigrationResponse
        {
            Status = TenantMigrationRequestStatus.Scheduled,
            Success = true
        };
    }

    public static TenantMigrationResponse Failure(string error)
    {
        return new TenantMigrationResponse
        {
            Status = TenantMigrationRequestStatus.Completed,
            Success = false,
            Reason = error
        };
    }
}
