/*
 * Adds the tmsnow.Requirements table, which links a SysId under a connection to Tm requirement and
 * project GUIDs. It allows one row per SysId and connection, and has MigrationHelper add the
 * connection foreign key.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using Constants = UiPath.TestManagementHub.Common.Database.DatabaseConstants;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations;


[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011021400)]
public class Migration_202011021400_Requirements : AutoReversingMigration
{
    /// <summary>
    /// This constant is public, so the constraint name can be referenced outside this migration.
    /// </summary>
    public const string UNIQUE_CONSTRAINT_SYSID_CONNECTIONID_REQ = "UC_SysId_ConnectionId_Req";

    /// <summary>
    /// nameof yields only the last identifier, so this evaluates to
    /// FK_Requirements_Connections_ConnectionId.
    /// </summary>
    private readonly string FK_Requirements_Connection = $"FK_Requirements_Connections_{nameof(Constants.RowKeys.ConnectionId)}";

    public override void Up()
    {
        Create.Table("Requirements")
            .InSchema("tmsnow")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("SysId").AsString().NotNullable()
            .WithColumn("TmRequirementId").AsGuid().NotNullable()
            .WithColumn("TmProjectId").AsGuid().NotNullable();

        // The same SysId may appear once under each connection. A repeat within one connection
        // fails.
        Create.UniqueConstraint(UNIQUE_CONSTRAINT_SYSID_CONNECTIONID_REQ)
            .OnTable("Requirements")
            .WithSchema("tmsnow")
            .Columns("SysId", "ConnectionId");

        MigrationHelper.CreateConnectionFk(this, "tmsnow", FK_Requirements_Connection, "Requirements");
    }
}
