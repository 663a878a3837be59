/*
 * Adds a named foreign key constraint to tmxray.TestCases and another to tmxray.TestExecutions
 * through MigrationHelper.CreateConnectionFk. Down deletes both constraints by the same names.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202010211600)]
    public class Migration_202010211600_Add_Missing_FKs : Migration
    {
        /// <summary>
        /// The names are held in fields so that Up and Down refer to the same constraints. Each
        /// name must match the one passed to the helper.
        /// </summary>
        private readonly string FK_TestCases_Connection = "FK_TestCases_Connections_ConnectionId";
        private readonly string FK_TestExecutions_Connection = "FK_TestExecutions_Connections_ConnectionId";

        public override void Up()
        {
            MigrationHelper.CreateConnectionFk(this, "tmxray", FK_TestCases_Connection, "TestCases");
            MigrationHelper.CreateConnectionFk(this, "tmxray", FK_TestExecutions_Connection, "TestExecutions");
        }

        public override void Down()
        {
            // Down identifies each key only by name, table and schema, so it removes whatever
            // constraint bears that name.
            Delete.ForeignKey(FK_TestCases_Connection).OnTable("TestCases").InSchema("tmxray");
            Delete.ForeignKey(FK_TestExecutions_Connection).OnTable("TestExecutions").InSchema("tmxray");
        }
    }
}
