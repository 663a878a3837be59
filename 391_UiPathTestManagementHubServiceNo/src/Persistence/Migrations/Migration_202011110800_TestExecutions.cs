/*
 * Adds the tmsnow.TestExecutions table. It has no surrogate Id and is keyed on the connection plus
 * the Tm execution GUID, and MigrationHelper then adds the connection foreign key.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

using Constants = UiPath.TestManagementHub.Common.Database.DatabaseConstants;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011110800)]
public class Migration_202011110800_TestExecutions : AutoReversingMigration
{
    private readonly string FK_TestExecutions_Connection = $"FK_TestExecutions_Connections_{nameof(Constants.RowKeys.ConnectionId)}";
    public override void Up()
    {
        Create.Table("TestExecutions")
            .InSchema("tmsnow")
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("SysId").AsString().NotNullable()
            .WithColumn("TmTestExecutionId").AsGuid().NotNullable();

        // The composite key allows one row per Tm execution per connection. The same execution may
        // still be stored under another connection.
        Create.PrimaryKey("PK_TestExecutions")
            .OnTable("TestExecutions")
            .WithSchema("tmsnow")
            .Columns("ConnectionId", "TmTestExecutionId");

        MigrationHelper.CreateConnectionFk(this, "tmsnow", FK_TestExecutions_Connection, "TestExecutions");
    }
}
