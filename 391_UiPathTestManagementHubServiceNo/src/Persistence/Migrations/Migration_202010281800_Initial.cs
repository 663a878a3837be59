/*
 * Creates the tmsnow schema and its Connections table. As an AutoReversingMigration,
 * FluentMigrator derives the rollback from the Create calls, so only reversible expressions belong
 * here.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202010281800)]
public class Migration_202010281800_Initial : AutoReversingMigration
{
    public override void Up()
    {
        Create.Schema("tmsnow");

        Create.Table("Connections")
            .InSchema("tmsnow")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("ServerUrl").AsString(255).NotNullable()
            .WithColumn("UserName").AsString().NotNullable()
            .WithColumn("Password").AsString().NotNullable()
            .WithColumn("TmProjectId").AsGuid().NotNullable()
            .WithColumn("DefectType").AsString().NotNullable().WithDefaultValue("None")
            .WithColumn("Token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid).Unique();
    }
}
