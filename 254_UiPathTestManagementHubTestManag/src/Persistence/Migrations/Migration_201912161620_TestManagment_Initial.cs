/*
 * Creates the initial test-management database schema with FluentMigrator: one dedicated schema
 * holding tables for test cases, their ordered steps, test sets, requirements and per-project
 * settings, plus two link tables that join test cases to requirements and to test sets. Up builds
 * everything in one pass and creates each table before any foreign key that points at it or from
 * it. MigrationHelper.CreateFk adds those relationships. Down throws, so the runner cannot roll
 * this version back.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records this number once it
    /// is applied; the tags let a runner with a tag filter select this migration.
    /// </summary>
    [Migration(version: 201912161620)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_201912161620_TestManagment_Initial : Migration
    {
        /// <summary>
        /// Every table below is created inside this schema, so each CreateFk call also passes it to
        /// place both ends of the key.
        /// </summary>
        private const string TstMngSchema = "dbo.tstmng";

        /// <summary>
        /// These names are shared by Create.Table and the foreign-key calls; if the two uses
        /// differed, a key would point at a table that was never created.
        /// </summary>
        private const string TABLE_TESTCASES  = "Testcases";
        private const string TABLE_TESTSTEPS  = "Teststeps";
        private const string TABLE_TESETSETS  = "Testsets";

        public override void Up()
        {
            Create.Schema(TstMngSchema);

            // A test case's Guid id is generated by the database when an insert omits it, while
            // objkey is a separate required string key. container_id and project_id fall back to
            // Guid.Empty when no value is given, so a missing value reads as the empty Guid rather
            // than NULL, though container_id still accepts an explicit NULL.
            Create.Table(TABLE_TESTCASES)
                .InSchema(TstMngSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("objkey").AsString().NotNullable()
                .WithColumn("version").AsString().Nullable()
                .WithColumn("name").AsString().NotNullable()
                .WithColumn("input_params").AsString(Int32.MaxValue).Nullable()
                .WithColumn("description").AsString(Int32.MaxValue).Nullable()
                .WithColumn("automation_id").AsGuid().Nullable()
                .WithColumn("automation_test_case_name").AsString(Int32.MaxValue).Nullable()
                .WithColumn("automation_project_name").AsString(Int32.MaxValue).Nullable()
                .WithColumn("container_id").AsGuid().Nullable().WithDefaultValue(Guid.Empty)
                .WithColumn("created")   .AsDateTime().NotNullable()
                .WithColumn("created_by").AsGuid().NotNullable()
                .WithColumn("updated")   .AsDateTime().NotNullable()
                .WithColumn("updated_by").AsGuid().NotNullable()
                .WithColumn("project_id").AsGuid().NotNullable().WithDefaultValue(Guid.Empty);

            // Steps belong to a test case through test_case_id, and order_no holds their position;
            // nothing here makes order_no unique within a case.
            Create.Table(TABLE_TESTSTEPS)
                .InSchema(TstMngSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("test_case_id").AsGuid().NotNullable()
                .WithColumn("order_no").AsInt32().NotNullable()
                .WithColumn("action_type").AsString().Nullable()
                .WithColumn("description").AsString(Int32.MaxValue).NotNullable()
                .WithColumn("expected_result").AsString().Nullable()
                .WithColumn("clipboard_data").AsString(255).Nullable()
                ;

            // There is one row per project: project_id is unique, and project_prefix is unique
            // across all projects. Unlike the other tables, id has no default, so an insert must
            // supply it. New rows start with max_number_of_teststeps of 250 and objkey_sequence of
            // 1.
            Create.Table("ProjectSettings")
            .InSchema(TstMngSchema)
            .WithColumn("id").AsGuid().PrimaryKey().NotNullable()
            .WithColumn("project_id").AsGuid().NotNullable().Unique()
            .WithColumn("project_prefix").AsString().NotNullable().Unique()
            .WithColumn("max_number_of_teststeps").AsInt32().NotNullable().WithDefaultValue(250)
            .WithColumn("objkey_sequence").AsInt32().NotNullable().WithDefaultValue(1);

            Create.Table("Requirements")
                .InSchema(TstMngSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("objkey").AsString().NotNullable()
                .WithColumn("name").AsString().NotNullable()
                .WithColumn("description").AsString(Int32.MaxValue).Nullable()
                .WithColumn("container_id").AsGuid().Nullable()
                .WithColumn("foreign_ref").AsString(Int32.MaxValue).Nullable()
                .WithColumn("connector_requirement_id").AsGuid().Nullable()
                .WithColumn("created")   .AsDateTime().NotNullable()
                .WithColumn("created_by").AsGuid().NotNullable()
                .WithColumn("updated")   .AsDateTime().NotNullable()
                .WithColumn("updated_by").AsGuid().NotNullable()
                .WithColumn("project_id").AsGuid().NotNullable().WithDefaultValue(Guid.Empty);

            // This key is added only after both Teststeps and Testcases exist, because a foreign
            // key needs both tables in place.
            MigrationHelper.CreateFk(this, TstMngSchema, "", TABLE_TESTSTEPS, "test_case_id", TABLE_TESTCASES, "id", true);

            // Marking both columns PrimaryKey gives a composite key, so a given requirement and
            // test case can be linked at most once; the two keys below require each side to
            // reference an existing row.
            Create.Table("RequirementTestCaseAssignments")
                .InSchema(TstMngSchema)
                .WithColumn("requirement_id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("test_case_id").AsGuid().NotNullable().PrimaryKey();
            MigrationHelper.CreateFk(this, TstMngSchema, "", "RequirementTestCaseAssignments", "requirement_id", "Requirements", "id");
            MigrationHelper.CreateFk(this, TstMngSchema, "", "RequirementTestCaseAssignments", "test_case_id", TABLE_TESTCASES, "id");

            Create.Table(TABLE_TESETSETS)
                .InSchema(TstMngSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("objkey").AsString().NotNullable()
                .WithColumn("version").AsString().Nullable()
                .WithColumn("name").AsString().NotNullable()
                .WithColumn("description").AsString(Int32.MaxValue).Nullable()
                .WithColumn("created")   .AsDateTime().NotNullable()
                .WithColumn("created_by").AsGuid().NotNullable()
                .WithColumn("updated")   .AsDateTime().NotNullable()
                .WithColumn("updated_by").AsGuid().NotNullable()
                .WithColumn("project_id").AsGuid().NotNullable().WithDefaultValue(Guid.Empty);

            // This uses the same composite-key pattern as the requirement links: each test set and
            // test case pair can appear only once, and both ids must exist in their parent tables.
            Create.Table("TestSetTestCaseAssignments")
                .InSchema(TstMngSchema)
                .WithColumn("test_set_id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("test_case_id").AsGuid().NotNullable().PrimaryKey();
            MigrationHelper.CreateFk(this, TstMngSchema, "", "TestSetTestCaseAssignments", "test_set_id", TABLE_TESETSETS, "id");
            MigrationHelper.CreateFk(this, TstMngSchema, "", "TestSetTestCaseAssignments", "test_case_id", TABLE_TESTCASES, "id");
        }

        public override void Down()
        {
            // Rolling back below this version fails here instead of dropping the schema and its
            // tables.
            throw new NotSupportedException();
        }
    }
}
