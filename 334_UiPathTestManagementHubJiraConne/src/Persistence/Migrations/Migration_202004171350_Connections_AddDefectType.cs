/*
 * Adds a required defect_type text column to the Jira Connections table, with no rollback.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202004171350)]
    public class Migration_202004171350_Connections_AddDefectType : Migration
    {
        const string JiraSchema = "dbo.conn.jira";

        public override void Up()
        {
            // The "None" default fills rows that already exist, which a non-null column needs when
            // it is added to a populated table.
            Alter.Table("Connections").InSchema(JiraSchema).AddColumn("defect_type").AsString().NotNullable().WithDefaultValue("None");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
