/*
 * Adds a nullable GUID TestSetKey column to TestSetExecutions and LinkedTestSets, and Down drops
 * both.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103081300)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103081300_AddTestSetKey : Migration
{
    public override void Up()
    {
        // The columns are nullable so existing rows need no value; nothing here fills them.
        Alter.Table("TestSetExecutions").InSchema("tmorch").AddColumn("TestSetKey").AsGuid().Nullable();
        Alter.Table("LinkedTestSets").InSchema("tmorch").AddColumn("TestSetKey").AsGuid().Nullable();
    }

    public override void Down()
    {
        Delete.Column("TestSetKey").FromTable("TestSetExecutions").InSchema("tmorch");
        Delete.Column("TestSetKey").FromTable("LinkedTestSets").InSchema("tmorch");
    }
}
