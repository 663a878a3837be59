/*
 * Adds a TestCases table to the same schema. Each row links a connection id and a Jira issue id
 * and key to optional Test Manager test case and project ids. Down drops the table again.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006040810)]
    public class Migration_202006040810_AddTestCases : FluentMigrator.Migration
    {
        /// <summary>
        /// Must match the schema in the initial migration so that TestCases is created next to
        /// Connections.
        /// </summary>
        private const string XRaySchema = "dbo.conn.xray";

        public override void Down()
        {
            Delete.Table("TestCases").InSchema(XRaySchema);
        }

        public override void Up()
        {
            Create.Table("TestCases")
            .InSchema(XRaySchema)
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("JiraId").AsInt32().NotNullable()
            .WithColumn("JiraKey").AsString().NotNullable()
            .WithColumn("TmTestCaseId").AsGuid().Nullable().WithDefaultValue(Guid.Empty)
            .WithColumn("TmProjectId").AsGuid().Nullable().WithDefaultValue(Guid.Empty);
        }
    }
}
