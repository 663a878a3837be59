/*
 * Creates the rbac.Roles table with a required name, an optional tenant, audit timestamps and
 * soft-delete columns. Its Id gets a database default from rbac.FastGuidSeq through the per-table
 * sequence Roles_Seq.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Platform.Rbac.Persistance.Migrations;

[ExcludeFromCodeCoverage]
public abstract class MigrationRbacRolesInitial : Migration
{
    public override void Up()
    {
        Create.Table("Roles").InSchema("rbac")
           .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
           .WithColumn("Name").AsString().NotNullable()

           .WithColumn("Description").AsString().Nullable()
           .WithColumn("TenantId").AsGuid().Nullable()
           .WithColumn("Created").AsDateTime().NotNullable()
           .WithColumn("CreatedBy").AsGuid().Nullable()
           .WithColumn("Updated").AsDateTime().NotNullable()
           .WithColumn("UpdatedBy").AsGuid().Nullable()

           .WithColumn("IsDeleted").AsBoolean().WithDefaultValue(false).NotNullable()
           .WithColumn("Deleted").AsDateTime().Nullable()
           .WithColumn("DeletedBy").AsGuid().Nullable()
           ;

        this.AddFastGuidForColumn("rbac", "Roles", "Id");
    }

    public override void Down()
    {
        // The default and the sequence are removed before the table, reversing Up.
        // ResourceUserRoles must be rolled back first because its foreign key points at Roles.
        this.RemoveFastGuidForColumn("rbac", "Roles", "Id");

        Delete.Table("Roles").InSchema("rbac");
    }
}
