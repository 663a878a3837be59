/*
 * The lifecycle state of a migration record. Values start at 1.
 */
namespace UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;

public enum TenantMigrationStatus
{
    Running = 1,

    Failed = 2,

    Succeeded = 3
}
