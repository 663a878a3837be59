/*
 * Creates the tmqtest.TestCases table, which maps a qTest test case id under a connection and
 * tenant to an optional test case id, project id and automation id. The table has the same shape
 * as Requirements, with AutomationId in place of the URL column. Up creates the table, applies
 * AddFastGuidForColumn to Id and adds a composite unique index, and Down reverses them.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202205111636)]
[ExcludeFromCodeCoverage]
public class Migration_202205111636_QtestTestCases : Migration
{
    /// <summary>
    /// Named in one place so that Up and Down stay in step.
    /// </summary>
    private const string UniqueIndexTestCases = "UX_TestCaseConnectionProjectQtestId";

    public override void Up()
    {
        Create.Table("TestCases").InSchema("tmqtest")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("QtestId").AsInt32().NotNullable()
            .WithColumn("TmTestCaseId").AsGuid().Nullable()
            .WithColumn("TmProjectId").AsGuid().Nullable()
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("AutomationId").AsGuid().Nullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmqtest",
            "TestCases", "Id");

        // Three chained columns make a single unique key. For example, two rows with the same
        // ConnectionId and QtestId but different TmProjectId values are allowed.
        Create.Index(UniqueIndexTestCases).OnTable("TestCases")
            .InSchema("tmqtest")
            .OnColumn("ConnectionId").Unique()
            .OnColumn("TmProjectId").Unique()
            .OnColumn("QtestId").Unique();
    }

    public override void Down()
    {
        Delete.Index(UniqueIndexTestCases).OnTable("TestCases")
            .InSchema("tmqtest");
            
        MigrationHelper.RemoveFastGuidForColumn(this, "tmqtest",
            "TestCases", "Id");

        Delete.Table("TestCases").InSchema("tmqtest");
    }
}
