/*
 * Tells whether the work finished or was queued. Scheduled is 0, the enum default.
 */
namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public enum TenantMigrationRequestStatus
{
    Scheduled,

    Completed
}
