/*
 * Five FluentMigrator schema migrations for the test-execution tables, run in version order. None
 * of them has a wrapping transaction (TransactionBehavior.None), so a failure partway leaves the
 * earlier statements applied. They make a creator-reference column nullable, drop a creator
 * column, add a unique constraint on TestExecutions, add a unique index on TestCases.AutomationId,
 * and create the LinkedTestSets table with its unique index. The two AutoReversingMigration
 * classes define only Up, and FluentMigrator derives their rollback from it.
 */
using System.Linq.Expressions;
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006151800, TransactionBehavior.None)]
    public class Migration_202006151800_TestExecution_NullableCreatedBy : AutoReversingMigration
    {
        private const string OrchSchema = "dbo.orch";

        public override void Up()
        {
            Alter.Table("TestExecutions").InSchema(OrchSchema)
                .AlterColumn("created_by_test_case_execution_id").AsInt64().Nullable();
        }
    }

    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006220000, TransactionBehavior.None)]
    public class Migration_202006220000_TestExecution_RemoveCreatedByTestCaseExecutionId : FluentMigrator.Migration
    {
        public override void Up()
        {
            Delete.Column("CreatedByTestCaseExecutionId")
                .FromTable("TestExecutions")
                .InSchema("tmorch");
        }

        
        public override void Down()
        {
            // Rollback re-adds the column as a nullable Int64 but cannot bring back the values Up
            // dropped, so every existing row gets NULL.
            Alter.Table("TestExecutions")
                .InSchema("tmorch")
                .AddColumn("CreatedByTestCaseExecutionId")
                .AsInt64()
                .Nullable();
        }
    }

    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006251200, TransactionBehavior.None)]
    public class Migration_202006251200_TestExecutionConstraints : FluentMigrator.Migration
    {
        private const string TestExecutionConstraint = "UQ_TestExecutions_TestSetExecutionId_ProjectId";

        public override void Up()
        {
            // Up fails if TestExecutions already has two rows with the same TestSetExecutionId and
            // ProjectId pair. Down drops the constraint by this same name, so the constant must
            // not change.
            Create.UniqueConstraint(TestExecutionConstraint)
                .OnTable("TestExecutions")
                .WithSchema("tmorch")
                .Columns("TestSetExecutionId", "ProjectId");
        }

        public override void Down()
        {
            Delete.UniqueConstraint(TestExecutionConstraint).FromTable("TestExecutions").InSchema("tmorch");
        }
    }

    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006261434, TransactionBehavior.None)]
    public class Migration_202006261434_TestCases_UniqueAutomationId : FluentMigrator.Migration
    {
        private const string AutomationIdIndex = "IX_TestCases_AutomationId";

        public override void Up()
        {
            // NullsNotDistinct makes NULLs compare as equal, so non-null AutomationIds must be
            // unique and at most one test case may have a NULL AutomationId.
            Create.Index(AutomationIdIndex)
                .OnTable("TestCases")
                .InSchema("tmorch")
                .OnColumn("AutomationId").Ascending().WithOptions().UniqueNullsNotDistinct();
        }

        public override void Down()
        {
            Delete.Index(AutomationIdIndex)
                .OnTable("TestCases")
                .InSchema("tmorch");
        }
    }

    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202008211300, TransactionBehavior.None)]
    public class Migration_202008211300_AddLinkedTestSets : AutoReversingMigration
    {
        private const string UniqueIndexName = "IX_LinkedTestSets_TestSetId_TmProjectId";

        public override void Up()
        {
            // When an insert leaves out Id, the database default fills it with a new GUID.
            Create
                .Table("LinkedTestSets")
                .InSchema("tmorch")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("TestSetId").AsInt64().NotNullable()
                .WithColumn("FolderId").AsInt64().NotNullable()
                .WithColumn("Name").AsString().NotNullable()
                .WithColumn("Description").AsString().Nullable()
                .WithColumn("SourceType").AsInt32().NotNullable()
                .WithColumn("TmProjectId").AsGuid().NotNullable()
                .WithColumn("TmTestSetId").AsGuid().NotNullable()
                .WithColumn("CreationTime").AsDateTime().NotNullable()
                .WithColumn("LastModificationTime").AsDateTime().Nullable()
                .WithColumn("IsDeleted").AsBoolean().NotNullable()
                .WithColumn("DeletionTime").AsDateTime().Nullable();

            // Uniqueness applies to the pair: TestSetId 5 may link to several TmProjectIds, but
            // inserting (5, P) twice fails. The derived rollback drops this index and then the
            // table.
            Create
                .Index(UniqueIndexName)
                .OnTable("LinkedTestSets").InSchema("tmorch")
                .OnColumn("TestSetId").Ascending()
                .OnColumn("TmProjectId").Ascending()
                .WithOptions().Unique();
        }
    }
}
