/*
 * Creates the ResourceUserRoles table, where each row ties a user or group to a role on one
 * resource, and removes it again on rollback. The class is abstract, so it runs only through a
 * derived migration. Up builds the table, applies the fast-GUID helper to its key, links RoleId to
 * Roles and adds a uniqueness rule. Down undoes these steps in reverse.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Migration for creating ResourceUserRoles table in its starting point
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class MigrationRbacResourceUserRolesInitial : Migration
{
    /// <summary>
    /// Foreign key name built from both table names, so Up and Down refer to the same constraint.
    /// </summary>
    private readonly string _resourceUserRoleForeignKey = $"FK_{Tables.ResourceUserRoles}_{Tables.Roles}_Id";
    
    /// <summary>
    /// Name of the unique constraint over resource, user-or-group and role. Up and Down share it so
    /// the drop finds the constraint Up created.
    /// </summary>
    private readonly string _resourceUserRoleUniqueKey = $"UK_{Tables.ResourceUserRoles}_ResourceId_UserOrGroupId_RoleId";

    /// <summary>
    /// Create table
    /// </summary>
    public override void Up()
    {
        // Audit and tenant columns are nullable here, unlike in Roles. IsDeleted defaults to
        // false, so inserts that leave it out count as live rows.
        Create.Table(Tables.ResourceUserRoles).InSchema(Schemas.Default)
            .WithColumn(Columns.ID).AsGuid().NotNullable().PrimaryKey()
            .WithColumn(Columns.ResourceType).AsString().NotNullable()
            .WithColumn(Columns.ResourceId).AsGuid().NotNullable()
            .WithColumn(Columns.UserOrGroupId).AsGuid().NotNullable()
            .WithColumn(Columns.RoleId).AsGuid().NotNullable()
            .WithColumn(Columns.Created).AsDateTime().Nullable()
            .WithColumn(Columns.CreatedBy).AsGuid().Nullable()
            .WithColumn(Columns.Updated).AsDateTime().Nullable()
            .WithColumn(Columns.UpdatedBy).AsGuid().Nullable()
            .WithColumn(Columns.TenantId).AsGuid().Nullable()
            .WithColumn(Columns.UserType).AsInt32().Nullable()
            .WithColumn(Columns.IsDeleted).AsBoolean().WithDefaultValue(false).NotNullable()
            .WithColumn(Columns.Deleted).AsDateTime().Nullable()
            .WithColumn(Columns.DeletedBy).AsGuid().Nullable();

        // Runs only after Create.Table, because it targets the ID column just defined.
        MigrationHelper.AddFastGuidForColumn(this, Schemas.Default, Tables.ResourceUserRoles, Columns.ID);
        
        // RoleId must match an existing Roles.ID, so the Roles table has to exist before this step
        // runs.
        Create.ForeignKey(_resourceUserRoleForeignKey)
            .FromTable(Tables.ResourceUserRoles).InSchema(Schemas.Default).ForeignColumn(Columns.RoleId)
            .ToTable(Tables.Roles).InSchema(Schemas.Default).PrimaryColumn(Columns.ID);

        // Granting the same role to the same user or group on the same resource twice fails on
        // insert. Rows flagged IsDeleted still count toward this rule.
        Create.UniqueConstraint(_resourceUserRoleUniqueKey)
            .OnTable(Tables.ResourceUserRoles).WithSchema(Schemas.Default)
            .Columns(Columns.ResourceId, Columns.UserOrGroupId, Columns.RoleId);
    }

    /// <summary>
    /// Drop table
    /// </summary>
    public override void Down()
    {
        // Undoes the helper applied in Up before the table it depends on is dropped.
        MigrationHelper.RemoveFastGuidForColumn(this, Schemas.Default, Tables.ResourceUserRoles, Columns.ID);

        // Constraints are dropped before the table, in the reverse order of Up.
        Delete.ForeignKey(_resourceUserRoleForeignKey).OnTable(Tables.ResourceUserRoles).InSchema(Schemas.Default);

        Delete.UniqueConstraint(_resourceUserRoleUniqueKey)
            .FromTable(Tables.ResourceUserRoles).InSchema(Schemas.Default);

        // Dropping the table last removes the remaining columns and the primary key.
        Delete.Table(Tables.ResourceUserRoles).InSchema(Schemas.Default);
    }
}
