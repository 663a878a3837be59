/*
 * Creates the orch schema and its six tables: test sets, test set executions, test case
 * executions, test cases, test executions and folders. It then links the execution tables with
 * foreign keys. Up builds everything in one pass: first the schema, then each table, and the three
 * keys only once all tables exist, because each key needs both of its tables. TestSetExecutions
 * hangs off TestSets, and TestCaseExecutions and TestExecutions both hang off TestSetExecutions.
 * TestCases and Folders have no keys here, and Down cannot undo any of it.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    /// <summary>
    /// The migration runs only when the runner's tag filter matches these attributes, and the
    /// number in Migration sets its place in the order FluentMigrator applies migrations.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202003171400)]
    // ReSharper disable once InconsistentNaming
    public class Migration_202003171400_Orchestrator_Initial : Migration
    {
        /// <summary>
        /// The schema name is a single identifier that contains a dot, not the dbo schema plus a
        /// prefix; the raw SQL in a later migration writes it as [dbo.orch].
        /// </summary>
        private const string OrchSchema = "dbo.orch";

        public override void Up()
        {
            Create.Schema(OrchSchema);

            // Int64 ids here have no identity setting, so inserts must supply their own ids.
            // AsString with no length takes the provider's default size.
            Create.Table("TestSets").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsInt64()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("name")
                    .AsString()
                    .Nullable()
                .WithColumn("description")
                    .AsString()
                    .Nullable()
                .WithColumn("source_type")
                    .AsString()
                    .NotNullable();

            // folder_id refers to Folders by value only; no foreign key is created for it below.
            Create.Table("TestSetExecutions").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsInt64()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("name")
                    .AsString()
                    .NotNullable()
                .WithColumn("test_set_id")
                    .AsInt64()
                    .NotNullable()
                .WithColumn("start_time")
                     .AsDateTime()
                     .Nullable()
                .WithColumn("end_time")
                     .AsDateTime()
                     .Nullable()
                .WithColumn("status")
                    .AsString()
                    .NotNullable()
                .WithColumn("trigger_type")
                    .AsString()
                    .NotNullable()
                .WithColumn("folder_id")
                    .AsInt64()
                    .NotNullable();

            // job_key is required while unique_id may be null, and test_set_execution_id is the
            // only column here tied to another table.
            Create.Table("TestCaseExecutions").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsInt64()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("job_key")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("test_set_execution_id")
                    .AsInt64()
                    .NotNullable()
                .WithColumn("unique_id")
                    .AsGuid()
                    .Nullable()
                .WithColumn("app_version")
                    .AsString()
                    .Nullable()
                .WithColumn("version_number")
                    .AsString()
                    .NotNullable()
                .WithColumn("start_time")
                     .AsDateTime()
                     .Nullable()
                .WithColumn("end_time")
                     .AsDateTime()
                     .Nullable()
                .WithColumn("status")
                    .AsString()
                    .NotNullable()
                .WithColumn("data_variation_identifier")
                    .AsString()
                    .Nullable();

            // Ids here are GUIDs rather than Int64, and the two automation name columns pass
            // int.MaxValue to get the largest string size instead of the default.
            Create.Table("TestCases").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsGuid()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("project_id")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("automation_id")
                    .AsGuid()
                    .Nullable()
                .WithColumn("automation_test_case_name")
                    .AsString(int.MaxValue)
                    .Nullable()
                .WithColumn("automation_project_name")
                    .AsString(int.MaxValue)
                    .Nullable();

            // created_by_test_case_execution_id refers to a test case execution by value, with no
            // foreign key declared for it.
            Create.Table("TestExecutions").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsGuid()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("project_id")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("test_set_execution_id")
                    .AsInt64()
                    .NotNullable()
                .WithColumn("created_by_test_case_execution_id")
                    .AsInt64()
                    .NotNullable();

            Create.Table("Folders").InSchema(OrchSchema)
                .WithColumn("id")
                    .AsInt64()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("display_name")
                    .AsString()
                    .NotNullable()
                .WithColumn("is_active")
                    .AsBoolean()
                    .NotNullable()
                .WithColumn("do_import")
                    .AsBoolean()
                    .NotNullable();


            // Only this first call passes a final true; the other two use the helper's default for
            // that parameter.
            this.CreateFk(OrchSchema, string.Empty, "TestSetExecutions", "test_set_id", "TestSets", "id", true);
            this.CreateFk(OrchSchema, string.Empty, "TestCaseExecutions", "test_set_execution_id", "TestSetExecutions", "id");
            this.CreateFk(OrchSchema, string.Empty, "TestExecutions", "test_set_execution_id", "TestSetExecutions", "id");
        }

        /// <summary>
        /// Rollback is refused by throwing, so a runner asked to go below this version fails
        /// instead of dropping the tables.
        /// </summary>
        public override void Down() => throw new System.NotSupportedException();
    }
}
