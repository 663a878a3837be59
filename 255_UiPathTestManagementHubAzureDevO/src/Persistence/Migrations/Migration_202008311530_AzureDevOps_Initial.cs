/*
 * Creates the tmazdevops schema and its Connections table. Each row holds a server URL, project
 * name, access token, defect type and target project id. As an AutoReversingMigration, its Down
 * step is derived by reversing Up, which drops the table and then the schema.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    /// <summary>
    /// Version 202008311530 sorts before the other migrations in this folder, which add tables and
    /// columns inside the schema created here.
    /// </summary>
    [Migration(202008311530, TransactionBehavior.Default)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202008311530_AzureDevOps_Initial : AutoReversingMigration
    {
        private const string _schemaName = "tmazdevops";

        public override void Up()
        {
            Create
                .Schema(_schemaName);

            Create.Table("Connections")
                .InSchema(_schemaName)
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("ServerUrl").AsString(1000).NotNullable()
                .WithColumn("PersonalAccessToken").AsString().NotNullable()
                .WithColumn("ProjectName").AsString().NotNullable()
                .WithColumn("TmProjectId").AsGuid().NotNullable()
                .WithColumn("DefectType").AsString().NotNullable().WithDefaultValue("None")
                .WithColumn("Token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid)
                .Unique();
        }
    }
}
