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
        // The Guid.Empty default lets the NOT NULL column be added to a table that already has
        // rows.
        Create.Column(nameof(TenantDecommissionAudit.OrganizationId)).OnTable(nameof(TenantDecommissionAudit))
           .InSchema("tmcore").AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        Create.Column(nameof(TenantDecommissionAudit.CallbackUrl)).OnTable(nameof(TenantDecommissionAudit))
            .InSchema("tmcore").AsString(2048).Nullable();

        Create.Column(nameof(TenantDecommissionAudit.DeletionTime)).OnTable(nameof(TenantDecommissionAudit))
            .InSchema("tmcore").AsDateTime().Nullable();

        Delete.Column("Entity").FromTable(nameof(TenantDecommissionAudit)).InSchema("tmcore");
    }

    public override void Down()
    {
        Delete.Column(nameof(TenantDecommissionAudit.OrganizationId)).FromTable(nameof(TenantDecommissionAudit)).InSchema("tmcore");

        Delete.Column(nameof(TenantDecommissionAudit.CallbackUrl)).FromTable(nameof(TenantDecommissionAudit)).InSchema("tmcore");

        Delete.Column(nameof(TenantDecommissionAudit.DeletionTime)).FromTable(nameof(TenantDecommissionAudit)).InSchema("tmcore");

        // Recreated as NOT NULL with an empty-string default, so rows that exist when Down runs
        // get an empty Entity.
        Create.Column("Entity").OnTable(nameof(TenantDecommissionAudit))
           .InSchema("tmcore").AsString(256).NotNullable().WithDefaultValue(string.Empty);
    }
}
