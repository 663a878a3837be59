/*
 * Base migration that creates rbac.RolePermissions, gives its Id a sequence-backed default, and
 * links RoleId to rbac.Roles.Id. Up builds the table first, then adds the default and the foreign
 * key, since both need the table to exist. Down undoes these steps in reverse order, ending with
 * the table drop. The class is abstract and carries no migration attribute, so version and tags
 * come from a subclass.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    public abstract class MigrationRbacPermissionsInitial : Migration
    {
        /// <summary>
        /// Shared by Up and Down so the key dropped is the one created.
        /// </summary>
        private readonly string _resourcePermissionRoleFK = "FK_RolePermissions_Roles_Id";

        public override void Up()
        {
            // Id gets no default here; AddFastGuidForColumn attaches it after the table exists.
            Create
                .Table("RolePermissions")
                .InSchema("rbac")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("Permission").AsString().NotNullable()
                .WithColumn("RoleId").AsGuid().NotNullable()
                .WithColumn("TenantId").AsGuid().Nullable()
                .WithColumn("Created").AsDateTime().NotNullable()
                .WithColumn("CreatedBy").AsGuid().WithDefaultValue(Guid.Empty)
                .WithColumn("Updated").AsDateTime().NotNullable()
                .WithColumn("UpdatedBy").AsGuid().WithDefaultValue(Guid.Empty)
                .WithColumn("IsDeleted").AsBoolean().WithDefaultValue(false).NotNullable()
                .WithColumn("Deleted").AsDateTime().Nullable()
                .WithColumn("DeletedBy").AsGuid().Nullable();

            this.AddFastGuidForColumn("rbac", "RolePermissions", "Id");

            // rbac.Roles with an Id key must already exist when Up runs.
            Create
                .ForeignKey(_resourcePermissionRoleFK)
                .FromTable("RolePermissions")
                .InSchema("rbac")
                .ForeignColumn("RoleId")
                .ToTable("Roles")
                .InSchema("rbac")
                .PrimaryColumn("Id");
        }

        public override void Down()
        {
            // Both the foreign key and the default must be dropped before the table itself can be
            // deleted.
            Delete.ForeignKey(_resourcePermissionRoleFK).OnTable("RolePermissions").InSchema("rbac");
            this.RemoveFastGuidForColumn("rbac", "RolePermissions", "Id");
            Delete.Table("RolePermissions").InSchema("rbac");
        }
    }
}
