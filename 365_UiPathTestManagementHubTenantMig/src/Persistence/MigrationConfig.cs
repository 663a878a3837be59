/*
 * Holds the schema, table and column names of the tenant migration tables as compile-time
 * constants, so every use shares one spelling.
 */
namespace UiPath.TestManagementHub.TenantMigration.Persistence;

/// <summary>
/// Constants for 'tenantmigrate' SQL schema.
/// </summary>
public static class MigrationConfig
{
	public const string Schema = "tenantmigrate";

	/// <summary>
	/// Table names carry no schema prefix; the schema is kept separately in Schema.
	/// </summary>
	public const string TableBackgroundTasks = "BackgroundTasks";
	public const string TableTenantMigration = "TenantMigrations";

	public const string ColumnId = "Id";
	public const string ColumnMigrationCorrelationId = "MigrationCorrelationId";
	public const string ColumnTenantId = "TenantId";
	public const string ColumnRole = "Role";
	public const string ColumnStatus = "Status";
	public const string ColumnStartTime = "StartTime";
	public const string ColumnEndTime = "EndTime";
	public const string ColumnCreated = "Created";
}
