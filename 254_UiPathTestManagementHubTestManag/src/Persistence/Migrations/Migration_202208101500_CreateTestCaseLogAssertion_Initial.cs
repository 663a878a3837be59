/*
 * Creates tmcore.TestCaseLogAssertions, where each row belongs to one TestCaseLogs row through the
 * required TestCaseLogId column. Up builds the table, applies the shared fast-GUID helper to Id,
 * links TestCaseLogId to TestCaseLogs.Id with a foreign key, and indexes that column; Down undoes
 * these steps in reverse order.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202208101500)] // yyyyMMddHHmm
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202208101500_CreateTestCaseLogAssertion_Initial : Migration
    {
        public override void Up()
        {
            // Payload and MimeType call AsString() with no length, so the provider's default
            // string size applies, unlike the explicit 400 and 2048 limits on Message and
            // StorageLocation.
            Create.Table("TestCaseLogAssertions")
                .InSchema("tmcore")
                .WithColumn("Id")
                    .AsGuid()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("TestCaseLogId")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("Message")
                    .AsString(400)
                    .Nullable()
                .WithColumn("Payload")
                    .AsString()
                    .Nullable()
                .WithColumn("Succeeded")
                    .AsBoolean()
                    .Nullable()
                .WithColumn("StorageLocation")
                    .AsString(2048)
                    .Nullable()
                .WithColumn("MimeType")
                    .AsString()
                    .Nullable();

            this.AddFastGuidForColumn("tmcore", "TestCaseLogAssertions", "Id");

            this.CreateFk("tmcore", String.Empty,
               "TestCaseLogAssertions", "TestCaseLogId",
               "TestCaseLogs", "Id", true, true);

            // The index on TestCaseLogId supports fetching all assertions of one test case log.
            Create.Index("IX_TestCaseLogAssertions_TestCaseLogId")
                .OnTable("TestCaseLogAssertions").InSchema("tmcore").OnColumn("TestCaseLogId");
        }

        public override void Down()
        {
            this.RemoveFastGuidForColumn("tmcore", "TestCaseLogAssertions", "Id");

            Delete.Index("IX_TestCaseLogAssertions_TestCaseLogId")
                .OnTable("TestCaseLogAssertions")
                .InSchema("tmcore");

            // Dropping the table also drops the foreign key defined on it, so Down does not delete
            // that key separately.
            Delete.Table("TestCaseLogAssertions")
                .InSchema("tmcore");
        }
    }
}
