/*
 * Adds the foreign keys that the initial Jira tables lacked. MigrationHelper.CreateConnectionFk
 * adds three of them, from Requirements, Defects and DefectRequirements to their connection.
 * MigrationHelper.CreateFk adds the fourth, from DefectRequirements.DefectId to Defects.Id. Down
 * deletes the same four keys by name.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202010211230)]
    public class Migration_202010211230_Add_Missing_FKs : Migration
    {
        /// <summary>
        /// The names are kept in fields so that Up and Down use identical constraint names, because
        /// Delete.ForeignKey finds a key only by its name.
        /// </summary>
        readonly string FK_Requirements_Connection = "FK_Requirements_Connections_ConnectionId";
        readonly string FK_Defects_Connection = "FK_Defects_Connections_ConnectionId";
        readonly string FK_DefectRequirements_Connection = "FK_DefectRequirements_Connections_ConnectionId";
        readonly string FK_DefectRequirements_Defect = "FK_DefectRequirements_Defects_DefectId";

        public override void Up()
        {
            MigrationHelper.CreateConnectionFk(this, "tmjira", FK_Requirements_Connection, "Requirements");
            MigrationHelper.CreateConnectionFk(this, "tmjira", FK_Defects_Connection, "Defects");
            MigrationHelper.CreateConnectionFk(this, "tmjira", FK_DefectRequirements_Connection, "DefectRequirements");
            // Existing rows must already satisfy each key, for example every
            // DefectRequirements.DefectId matching a Defects.Id, or creating the key fails.
            MigrationHelper.CreateFk(this, "tmjira", FK_DefectRequirements_Defect, "DefectRequirements", "DefectId", "Defects", "Id", true, true);
        }

        public override void Down()
        {
            Delete.ForeignKey(FK_Requirements_Connection).OnTable("Requirements").InSchema("tmjira");
            Delete.ForeignKey(FK_Defects_Connection).OnTable("Defects").InSchema("tmjira");
            Delete.ForeignKey(FK_DefectRequirements_Connection).OnTable("DefectRequirements").InSchema("tmjira");
            Delete.ForeignKey(FK_DefectRequirements_Defect).OnTable("DefectRequirements").InSchema("tmjira");
        }
    }
}
