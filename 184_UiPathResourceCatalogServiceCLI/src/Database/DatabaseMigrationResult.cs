/*
 * Exit codes for a migrate run: zero is success, and each failure value is negative.
 */
namespace UiPath.ResourceCatalogService.CLI.Database
{
    public enum DatabaseMigrationResult
    {
        Success = 0,
        RollbackSuccessful = -10,
        RollbackFailed = -20,
        InvalidSchemaVersion = -30
    }
}
