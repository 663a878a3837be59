/*
 * Drops the IsActive, DoImport and DisplayName columns from tmorch.Folders; Down recreates the
 * columns, but their old values cannot be recovered.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202104120800)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202104120800_DropFolderColumns : Migration
{
    public override void Up()
    {
        Delete.Column("IsActive").FromTable("Folders").InSchema("tmorch");
        Delete.Column("DoImport").FromTable("Folders").InSchema("tmorch");
        Delete.Column("DisplayName").FromTable("Folders").InSchema("tmorch");
    }

    /// <summary>
    /// Each column is recreated NOT NULL, so existing rows need a value: DisplayName gets "Default"
    /// and both flags get true, in the reverse of the order Up dropped them.
    /// </summary>
    public override void Down()
    {
        Create.Column("DisplayName").OnTable("Folders").InSchema("tmorch")
            .AsString(255).NotNullable().SetExistingRowsTo("Default");
        Create.Column("DoImport").OnTable("Folders").InSchema("tmorch")
           .AsBoolean().NotNullable().SetExistingRowsTo(true);
        Create.Column("IsActive").OnTable("Folders").InSchema("tmorch")
            .AsBoolean().NotNullable().SetExistingRowsTo(true);
    }
}
