/*
 * Adds the tmsnow.TestCases table, mirroring Requirements. Each row links a SysId under a
 * connection to Tm test case and project GUIDs, with one row per SysId and connection, and
 * MigrationHelper adds the connection foreign key.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

using DbConstants = UiPath.TestManagementHub.Common.Database.DatabaseConstants;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011031500)]
public class Migration_202011031500_TestCases : AutoReversingMigration
{
    public const string UNIQUE_CONSTRAINT_SYSID_CONNECTIONID_TC = "UC_SysId_ConnectionId_Tc";

    /// <summary>
    /// nameof takes only the final identifier, so this is FK_TestCases_Connections_ConnectionId.
    /// </summary>
    private readonly string FK_TestCases_Connection = $"FK_TestCases_Connections_{nameof(DbConstants.RowKeys.ConnectionId)}";

    public override void Up()
    {
        Create.Table("TestCases")
            .InSchema("tmsnow")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("SysId").AsString().NotNullable()
            .WithColumn("TmTestCaseId").AsGuid().NotNullable()
            .WithColumn("TmProjectId").AsGuid().NotNullable();

        // The suffix differs from the Requirements constraint because constraint names must be
        // unique within a schema.
        Create.UniqueConstraint(UNIQUE_CONSTRAINT_SYSID_CONNECTIONID_TC)
            .OnTable("TestCases")
            .WithSchema("tmsnow")
            .Columns("SysId", "ConnectionId");

        MigrationHelper.CreateConnectionFk(this, "tmsnow", FK_TestCases_Connection, "TestCases");
    }
}
