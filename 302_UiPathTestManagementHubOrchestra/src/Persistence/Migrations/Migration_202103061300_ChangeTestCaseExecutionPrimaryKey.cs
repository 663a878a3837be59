/*
 * Gives tmorch.TestCaseExecutions a new GUID primary key Id, keeping the old key as
 * TestCaseExecutionId. Up drops the key, renames the old column, adds and fills a nullable Id with
 * a default, makes it NOT NULL and recreates the key. Down drops the GUID Id and renames the old
 * column back.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103061300)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103061300_ChangeTestCaseExecutionPrimaryKey : Migration
{
    public override void Up()
    {
        //first drop old DB pk and rename old column
        Delete.PrimaryKey("PK_TestCaseExecutions").FromTable("TestCaseExecutions")
            .InSchema("tmorch");
        Rename.Column("Id").OnTable("TestCaseExecutions").InSchema("tmorch")
            .To("TestCaseExecutionId");

        //add new column
        Alter.Table("TestCaseExecutions").InSchema("tmorch").AddColumn("Id").AsGuid()
            .Nullable();
        Execute.Sql(@"
                    ALTER TABLE [tmorch].[TestCaseExecutions] ADD CONSTRAINT DF_TestCaseExecutions_Id DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");
        // This is the same fill as for TestSetExecutions: ISNULL keeps any Id already set, and TOP
        // lets the derived table carry its ORDER BY.
        Execute.Sql(@"
                    UPDATE [tmorch].[TestCaseExecutions]
                    SET Id = ISNULL(Id, dbo.FastGuid(NEWID()))
                    FROM [tmorch].[TestCaseExecutions] tce
                    JOIN (
                      SELECT TOP 1000000000
                        _tce.TestCaseExecutionId
                      FROM [tmorch].[TestCaseExecutions] _tce
                      WHERE Id IS NULL
                      ORDER BY _tce.TestCaseExecutionId
                    ) _tce ON _tce.TestCaseExecutionId = tce.TestCaseExecutionId
                ");

        // This alter must come before the primary key, which cannot sit on a nullable column.
        Alter.Column("Id").OnTable("TestCaseExecutions").InSchema("tmorch").AsGuid()
            .NotNullable();

        Create.PrimaryKey("PK_TestCaseExecutions").OnTable("TestCaseExecutions")
            .WithSchema("tmorch").Column("Id");
    }

    public override void Down()
    {
        //first drop old DB pk and rename new column
        Delete.PrimaryKey("PK_TestCaseExecutions").FromTable("TestCaseExecutions")
            .InSchema("tmorch");

        // The GUID column is deleted before the rename so that TestCaseExecutionId can take back
        // the name Id.
        Delete.Column("Id").FromTable("TestCaseExecutions").InSchema("tmorch");
        Rename.Column("TestCaseExecutionId").OnTable("TestCaseExecutions").InSchema("tmorch")
            .To("Id");

        Create.PrimaryKey("PK_TestCaseExecutions").OnTable("TestCaseExecutions")
            .WithSchema("tmorch").Column("Id");
    }
}
