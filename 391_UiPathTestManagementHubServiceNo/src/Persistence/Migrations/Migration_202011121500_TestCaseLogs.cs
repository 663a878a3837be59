/*
 * Creates the tmsnow.TestCaseLogs table, keyed by connection, test case, variation and execution,
 * and adds a foreign key for the connection. Because this is an auto-reversing migration,
 * FluentMigrator derives its rollback from these create steps.
 */
using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202011121500, TransactionBehavior.Default)]
    public class Migration_202011121500_TestCaseLogs : AutoReversingMigration
    {
        readonly string FK_TestExecutions_Connection = $"FK_TestCaseLogs_Connections_ConnectionId";

        public override void Up()
        {
            Create.Table("TestCaseLogs").InSchema("tmsnow")
                .WithColumn("ConnectionId").AsGuid().NotNullable()
                .WithColumn("TmTestCaseId").AsGuid().NotNullable()
                .WithColumn("VariationId").AsString().NotNullable().WithDefaultValue(string.Empty)
                .WithColumn("SysId").AsString().NotNullable()
                .WithColumn("TmTestExecutionId").AsGuid().NotNullable();

            // All four key columns are non-nullable. VariationId gets a default so that rows
            // written without a variation still fit the composite key.
            Create.PrimaryKey("PK_TestCaseLogs").OnTable("TestCaseLogs").WithSchema("tmsnow")
                .Columns("ConnectionId", "TmTestCaseId", "VariationId", "TmTestExecutionId");

            // This runs after the table and key exist, through the shared helper, under the name
            // held in the field above.
            this.CreateConnectionFk("tmsnow", FK_TestExecutions_Connection, "TestCaseLogs");
        }
    }
}
