/*
 * Reshapes the tenant decommission audit table in tmcore. Up adds OrganizationId, CallbackUrl and
 * DeletionTime and removes the Entity column. Down drops the three new columns and recreates
 * Entity, so either direction leaves the table in the other's shape.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202212221001)]
[ExcludeFromCodeCoverage]
public class Migration_202212221001_UpdateColumnsInTenantDecommissionAuditTable : Migration
{
    public override void Up()
    {
        // NOT NULL with a Guid.Empty default, so rows already in the table get a value when the
        // column is added.
        Create.Column(nameof(TenantDecommissionAuditEntity.OrganizationId)).OnTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT)
           .InSchema("tmcore").AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        // Holds up to 2048 characters and is nullable, so existing rows are left null.
        Create.Column(nameof(TenantDecommissionAuditEntity.CallbackUrl)).OnTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT)
            .InSchema("tmcore").AsString(2048).Nullable();

        Create.Column(nameof(TenantDecommissionAuditEntity.DeletionTime)).OnTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT)
            .InSchema("tmcore").AsDateTime().Nullable();

        // Values held in Entity go with the column; Down recreates it empty.
        Delete.Column("Entity").FromTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT).InSchema("tmcore");
    }

    public override void Down()
    {
        Delete.Column(nameof(TenantDecommissionAuditEntity.OrganizationId)).FromTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT).InSchema("tmcore");

        Delete.Column(nameof(TenantDecommissionAuditEntity.CallbackUrl)).FromTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT).InSchema("tmcore");

        Delete.Column(nameof(TenantDecommissionAuditEntity.DeletionTime)).FromTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT).InSchema("tmcore");

        // Recreated as a 256-character NOT NULL column whose string.Empty default fills every row
        // present at rollback time.
        Create.Column("Entity").OnTable(MigrationConfig.TABLE_TENANT_DECOMMISSION_AUDIT)
           .InSchema("tmcore").AsString(256).NotNullable().WithDefaultValue(string.Empty);
    }
}
