/*
 * Creates the first database layout for the Jira connector: a schema holding Connections,
 * Requirements, Defects and the DefectRequirements link table, each keyed by a GUID id.
 * Requirements, Defects and DefectRequirements carry a connection_id, and DefectRequirements joins
 * a defect_id to a requirement_id. No foreign keys are declared here;
 * Migration_202010211230_Add_Missing_FKs adds them later. The migration can be applied but not
 * rolled back.
 */
using FluentMigrator;
using System;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202002191530)]
    public class Migration_202002191530_Jira_Initial : Migration
    {
        const string JiraSchema = "dbo.conn.jira";

        public override void Up()
        {
            Create.Schema(JiraSchema);

            // Every id column defaults to a GUID generated by the database, so inserts may leave
            // it out.
            Create.Table("Connections").InSchema(JiraSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("server_url").AsString().NotNullable()
                .WithColumn("username").AsString().NotNullable()
                .WithColumn("password").AsString().NotNullable()
                .WithColumn("project_key").AsString().NotNullable()
                .WithColumn("tm_project_id").AsGuid().NotNullable()
                .WithColumn("web_url").AsString().Nullable()
                .WithColumn("token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid);


            // With the GUID default on token, this keeps each connection's token distinct, and an
            // insert that supplies an existing token fails.
            Create.UniqueConstraint("UC_Token").OnTable("Connections").WithSchema(JiraSchema).Column("token");

            Create.Table("Requirements").InSchema(JiraSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("connection_id").AsGuid().NotNullable()
                .WithColumn("jira_id").AsInt32().NotNullable()
                .WithColumn("jira_key").AsString().NotNullable()
                .WithColumn("tm_requirement_id").AsGuid().Nullable().WithDefaultValue(Guid.Empty)
                .WithColumn("tm_project_id").AsGuid().Nullable().WithDefaultValue(Guid.Empty);

            Create.Table("Defects").InSchema(JiraSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("connection_id").AsGuid().NotNullable()
                .WithColumn("jira_id").AsInt32().NotNullable()
                .WithColumn("jira_key").AsString().Nullable()
                .WithColumn("tm_defect_id").AsGuid().NotNullable()
                .WithColumn("tm_project_id").AsGuid().NotNullable()
                .WithColumn("name").AsString().NotNullable()
                .WithColumn("description").AsString(int.MaxValue).NotNullable()
                .WithColumn("sync_status").AsString().NotNullable().WithDefaultValue(SyncStatus.None)
                .WithColumn("sync_timestamp").AsDateTime().NotNullable();

            Create.Table("DefectRequirements").InSchema(JiraSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("defect_id").AsGuid().NotNullable()
                .WithColumn("connection_id").AsGuid().NotNullable()
                .WithColumn("requirement_id").AsGuid().NotNullable();
        }

        public override void Down()
        {
            // Throwing makes any rollback past this version fail instead of dropping the schema
            // and its data.
            throw new NotSupportedException();
        }
    }
}
