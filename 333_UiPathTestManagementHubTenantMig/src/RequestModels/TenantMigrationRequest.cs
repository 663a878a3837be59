/*
 * The base request fields: the callback target and the migration correlation id.
 */
namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationRequest
{
    public string CallbackUrl { get; set; }
    public string MigrationCorrelationId { get; set; }
}
