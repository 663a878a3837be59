/*
 * Adds the two named connection foreign keys on the Requirements and TestCases tables of the
 * tmazdevops schema through MigrationHelper.CreateConnectionFk. Down drops the same keys. The key
 * names are kept in fields so that Up and Down use identical strings.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202010270950)]
    public class Migration_202010270950_Add_Missing_FKs : Migration
    {
        private readonly string FK_Requirements_Connection = "FK_Requirements_Connections_ConnectionId";
        private readonly string FK_TestCases_Connection = "FK_TestCases_Connections_ConnectionId";

        public override void Up()
        {
            const string schemaName = "tmazdevops";

            MigrationHelper.CreateConnectionFk(this, schemaName, FK_Requirements_Connection, "Requirements");
            MigrationHelper.CreateConnectionFk(this, schemaName, FK_TestCases_Connection, "TestCases");
        }

        public override void Down()
        {
            const string schemaName = "tmazdevops";
            // Each key sits on its own table, so the two deletes can run in either order.
            Delete
                .ForeignKey(FK_Requirements_Connection)
                .OnTable("Requirements").InSchema(schemaName);
            Delete
                .ForeignKey(FK_TestCases_Connection)
                .OnTable("TestCases").InSchema(schemaName);
        }
    }
}
