/*
 * Adds nullable TenantName and AccountName columns, up to 255 characters each, to tmcore.Tenants;
 * FluentMigrator derives Down automatically.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202101181625)]
public class Migration_202101181625_TenantFields : AutoReversingMigration
{
    public override void Up()
    {
        Create.Column("TenantName").OnTable("Tenants").InSchema("tmcore").AsString(255).Nullable();
        Create.Column("AccountName").OnTable("Tenants").InSchema("tmcore").AsString(255).Nullable();
    }
}
