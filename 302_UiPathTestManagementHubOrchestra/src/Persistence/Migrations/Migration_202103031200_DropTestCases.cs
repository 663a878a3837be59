/*
 * Drops the tmorch.TestCases table; Down recreates its columns and AutomationId index and copies
 * the rows back from tmcore.TestCases.
 */
using FluentMigrator;
using FluentMigrator.SqlAnywhere;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202103031200L)]
    public class Migration_202103031200_DropTestCases : Migration
    {
        public override void Up()
        {
            Delete.Table("TestCases").InSchema("tmorch");
        }

        public override void Down()
        {
            // Id, ProjectId and TenantId are non-null here, so a source row with any of them null
            // would stop the copy below.
            Create.Table("TestCases")
                .InSchema("tmorch")
                .WithColumn("Id")
                .AsGuid().NotNullable().PrimaryKey()
                .WithColumn("ProjectId")
                .AsGuid().NotNullable()
                .WithColumn("AutomationId")
                .AsGuid().Nullable()
                .WithColumn("AutomationTestCaseName")
                .AsString(int.MaxValue).Nullable()
                .WithColumn("AutomationProjectName")
                .AsString(int.MaxValue).Nullable()
                .WithColumn("TenantId")
                .AsGuid().NotNullable();
            
            // The index exists before the copy, so copied AutomationId values must already be
            // unique; with nulls not distinct, at most one row may lack an AutomationId.
            Create.Index("IX_TestCases_AutomationId")
                .OnTable("TestCases")
                .InSchema("tmorch")
                .OnColumn("AutomationId").Ascending()
                .WithOptions()
                .UniqueNullsNotDistinct();

            // Columns are copied by name and Ids are kept unchanged, so each restored row matches
            // its tmcore counterpart.
            Execute.Sql(@" 
                         INSERT INTO [tmorch].[TestCases] (Id, ProjectId, AutomationId, AutomationTestCaseName, AutomationProjectName, TenantId) 
                         SELECT [Id], 
                                [ProjectId],
                                [AutomationId], 
                                [AutomationTestCaseName], 
                                [AutomationProjectName],
                                [TenantId]
                         FROM [tmcore].[TestCases]
                        ");
        }
    }
}
