/*
 * Creates the ResourceUserRoles table, which links a resource, a user or group, and a role, with
 * audit and soft-delete columns. It also adds a generated Id default, a foreign key from RoleId to
 * Roles.Id, and a uniqueness rule over the resource, principal and role triple. Because of the
 * foreign key, Roles must already exist when Up runs, and Down undoes each step.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Platform.Rbac.Persistance.Migrations;

[ExcludeFromCodeCoverage]
public abstract class MigrationRbacResourceUserRolesInitial : Migration
{
    /// <summary>
    /// Both constraint names are kept in fields so that Up and Down refer to exactly the same
    /// objects.
    /// </summary>
    private readonly string _resourceUserRoleForeignKey = "FK_ResourceUserRoles_Roles_Id";
    private readonly string _resourceUserRoleUniqueKey = "UK_ResourceUserRoles_ResourceId_UserOrGroupId_RoleId";

    public override void Up()
    {
        Create.Table("ResourceUserRoles").InSchema("rbac")
           .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()

           .WithColumn("ResourceType").AsString().NotNullable()
           .WithColumn("ResourceId").AsGuid().NotNullable()
           .WithColumn("UserOrGroupId").AsGuid().NotNullable()

           .WithColumn("RoleId").AsGuid().NotNullable()

           .WithColumn("Created").AsDateTime().Nullable()
           .WithColumn("CreatedBy").AsGuid().Nullable()
           .WithColumn("Updated").AsDateTime().Nullable()
           .WithColumn("UpdatedBy").AsGuid().Nullable()
           .WithColumn("TenantId").AsGuid().Nullable()
           .WithColumn("UserType").AsInt32().Nullable()

           .WithColumn("IsDeleted").AsBoolean().WithDefaultValue(false).NotNullable()
           .WithColumn("Deleted").AsDateTime().Nullable()
           .WithColumn("DeletedBy").AsGuid().Nullable()
           ;

        this.AddFastGuidForColumn("rbac", "ResourceUserRoles", "Id");

        Create.ForeignKey(_resourceUserRoleForeignKey).FromTable("ResourceUserRoles").InSchema("rbac").ForeignColumn("RoleId").ToTable("Roles").InSchema("rbac").PrimaryColumn("Id");

        // IsDeleted is not part of this key, so a soft-deleted row still blocks inserting the same
        // ResourceId, UserOrGroupId and RoleId again.
        Create.UniqueConstraint(_resourceUserRoleUniqueKey).OnTable("ResourceUserRoles").WithSchema("rbac")
                .Columns("ResourceId", "UserOrGroupId", "RoleId");
    }

    public override void Down()
    {
        this.RemoveFastGuidForColumn("rbac", "ResourceUserRoles", "Id");

        Delete.ForeignKey(_resourceUserRoleForeignKey).OnTable("ResourceUserRoles").InSchema("rbac");
        Delete.UniqueConstraint(_resourceUserRoleUniqueKey).FromTable("ResourceUserRoles").InSchema("rbac");
        // The table is dropped last, after its default, foreign key and unique constraint are
        // gone.
        Delete.Table("ResourceUserRoles").InSchema("rbac");
    }
}
