/*
 * The side a tenant plays in a migration. Numbering starts at 1.
 */
namespace UiPath.TestManagementHub.TenantMigration.Abstractions.Enums
{
    public enum TenantMigrationRole
    {
        Source = 1,

        Destination = 2
    }
}
