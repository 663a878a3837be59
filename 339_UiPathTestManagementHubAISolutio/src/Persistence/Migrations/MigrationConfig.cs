/*
 * Holds the database schema, table and column names as compile-time constants; because const
 * values are copied into every caller, changing one renames it everywhere it is used, and an
 * existing database would need a matching migration.
 */
namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

public static class MigrationConfig
{
    public const string Schema = "tmai";
    public const string TableLlmActivities = "LlmActivities";
    public const string TableBackgroundTasks = "BackgroundTasks";

    public const string ColumnId = "Id";
    public const string ColumnObjectId = "ObjectId";
    public const string ColumnObjectType = "ObjectType";
    public const string ColumnProjectId = "ProjectId";
    public const string ColumnTenantId = "TenantId";
    public const string ColumnBackgroundTaskId = "BackgroundTaskId";
    public const string ColumnActivityStatus = "ActivityStatus";
    public const string ColumnCreated = "Created";
    public const string ColumnCreatedBy = "CreatedBy";
    public const string ColumnResponse = "Response";
}
