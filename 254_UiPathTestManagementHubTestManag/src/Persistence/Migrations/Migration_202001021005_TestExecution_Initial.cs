/*
 * Builds the initial test-execution database layout as a FluentMigrator migration. It creates one
 * schema and, inside it, tables for test executions, per-case result logs, test cases, defects,
 * and defect links to external systems. The steps run in order: schema first, then tables, then
 * the log-to-defect foreign key, which comes only after both of its tables exist.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// The migration number fixes this migration's place in the ascending sequence that the runner
/// applies.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202001021005)]
public class Migration_202001021005_TestExecution_Initial : Migration
{
    /// <summary>
    /// Every table created in Up goes into this schema, and the foreign-key helper is given it as
    /// well.
    /// </summary>
    private const string TstExeSchema = "dbo.tstexe";
    private const string TABLE_TESTCASE = "TestCases";
    public override void Up()
    {
        Create.Schema(TstExeSchema);
        
        // When an insert omits id, the database fills it with a new GUID. Execution and reporting
        // times use DateTime2, while the audit columns use DateTime.
        Create.Table("TestExecutions")
            .InSchema(TstExeSchema)
            .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("name").AsString().NotNullable()
            .WithColumn("description").AsString(Int32.MaxValue).Nullable()
            .WithColumn("execution_start").AsDateTime2().Nullable()
            .WithColumn("execution_finished").AsDateTime2().Nullable()
            .WithColumn("project_id").AsGuid().NotNullable()
            .WithColumn("test_set_id").AsGuid().Nullable()
            .WithColumn("reporting_date").AsDateTime2().Nullable()
            .WithColumn("source").AsString().NotNullable()
            .WithColumn("status").AsString().NotNullable()
            .WithColumn("created").AsDateTime().NotNullable()
            .WithColumn("created_by").AsGuid().NotNullable()
            .WithColumn("updated").AsDateTime().NotNullable()
            .WithColumn("updated_by").AsGuid().NotNullable()
            ;

        // No column here is marked as key, because the composite primary key is added separately
        // right after this table.
        Create.Table("TestCaseLogs")
            .InSchema(TstExeSchema)
            .WithColumn("test_case_id").AsGuid().NotNullable()
            .WithColumn("test_execution_id").AsGuid().NotNullable()
            .WithColumn("variation_id").AsString().NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("test_case_version").AsString().Nullable()
            .WithColumn("test_execution_id_ext").AsString().Nullable()
            .WithColumn("result").AsString().Nullable()
            .WithColumn("has_error").AsBoolean().NotNullable().WithDefaultValue(false)
            .WithColumn("execution_start").AsDateTime2().Nullable()
            .WithColumn("execution_end").AsDateTime2().Nullable()
            .WithColumn("executed_by").AsString().Nullable()
            .WithColumn("detail_link").AsString().Nullable()
            .WithColumn("test_step_logs").AsString(Int32.MaxValue).Nullable()
            .WithColumn("defect_id").AsGuid().Nullable()
            ;

        // A log is identified by case, execution and variation together, so inserting the same
        // triple twice fails. Because variation_id defaults to an empty string, a log without a
        // variation still has a full key.
        Create.PrimaryKey("PK_TestCaseLogs")
            .OnTable("TestCaseLogs")
            .WithSchema(TstExeSchema)
            .Columns(
                "test_case_id",
                "test_execution_id",
                "variation_id"
            );
        
        // Unlike the other id columns, this id has no default, so every insert must supply it.
        Create.Table(TABLE_TESTCASE)
            .InSchema(TstExeSchema)
            .WithColumn("id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("name").AsString().NotNullable()
            .WithColumn("version").AsString().Nullable()
            ;
        
        Create.Table("Defects")
            .InSchema(TstExeSchema)
            .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("name").AsString().NotNullable()
            .WithColumn("description").AsString(Int32.MaxValue).NotNullable()
            .WithColumn("priority").AsString().Nullable()
            .WithColumn("status").AsString().Nullable()
            .WithColumn("created").AsDateTime().NotNullable()
            .WithColumn("created_by").AsGuid().NotNullable()
            .WithColumn("updated").AsDateTime().NotNullable()
            .WithColumn("updated_by").AsGuid().NotNullable()
            ;
        
        // This must follow the creation of Defects, since the referenced table has to exist. The
        // log's defect_id is nullable, so a log need not point to a defect.
        MigrationHelper.CreateFk(this, TstExeSchema, string.Empty, "TestCaseLogs", "defect_id", "Defects", "id");
        
        // Each row pairs a defect id with its external key and link, and all four columns are
        // required.
        Create.Table("ConnectorDefects")
            .InSchema(TstExeSchema)
            .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("external_key").AsString().NotNullable()    
            .WithColumn("external_link").AsString().NotNullable()    
            .WithColumn("defect_id").AsGuid().NotNullable()    
            ;
    }
    
    public override void Down()
    {
    }
}
