/*
 * Creates the Roles table with audit, tenant and soft-delete columns, and drops it on rollback.
 * The class is abstract, so it runs only through a derived migration.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Migration for creating Roles table in its starting point
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class MigrationRbacRolesInitial : Migration
{
    /// <summary>
    /// Create table
    /// </summary>
    public override void Up()
    {
        // Created and Updated are required here, so every insert must supply both timestamps.
        // IsDeleted defaults to false.
        Create.Table(Tables.Roles).InSchema(Schemas.Default)
            .WithColumn(Columns.ID).AsGuid().NotNullable().PrimaryKey()
            .WithColumn(Columns.Name).AsString().NotNullable()
            .WithColumn(Columns.Description).AsString().Nullable()
            .WithColumn(Columns.TenantId).AsGuid().Nullable()
            .WithColumn(Columns.Created).AsDateTime().NotNullable()
            .WithColumn(Columns.CreatedBy).AsGuid().Nullable()
            .WithColumn(Columns.Updated).AsDateTime().NotNullable()
            .WithColumn(Columns.UpdatedBy).AsGuid().Nullable()
            .WithColumn(Columns.IsDeleted).AsBoolean().WithDefaultValue(false).NotNullable()
            .WithColumn(Columns.Deleted).AsDateTime().Nullable()
            .WithColumn(Columns.DeletedBy).AsGuid().Nullable();

        // Applies the fast-GUID helper to the primary key once the table exists.
        MigrationHelper.AddFastGuidForColumn(this, Schemas.Default, Tables.Roles, Columns.ID);
    }

    /// <summary>
    /// Drop table
    /// </summary>
    public override void Down()
    {
        // Reverses the helper before the drop, mirroring Up in reverse order.
        MigrationHelper.RemoveFastGuidForColumn(this, Schemas.Default, Tables.Roles, Columns.ID);
        // The database refuses this drop while a foreign key from ResourceUserRoles still points
        // at Roles.
        Delete.Table(Tables.Roles).InSchema(Schemas.Default);
    }
}
