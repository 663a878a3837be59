/*
 * Creates tmcore.RobotLogs, which holds log entries tied to a TestCaseLogs row by TestCaseLogId,
 * each with a level, timestamp, process, robot and identity names, message text and tenant. Up
 * creates the table, applies the fast-GUID helper to Id, adds the foreign key to TestCaseLogs.Id
 * and indexes TestCaseLogId; Down reverses these steps, starting with the helper.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202208251700)] // yyyyMMddHHmm
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202208251700_CreateRobotLogs_Initial : Migration
    {
        public override void Up()
        {
            // Level is a plain integer with no constraint on its range. Level, Timestamp and
            // TenantId are required, while the text columns are nullable, and ProcessName,
            // WindowsIdentity and Message use int.MaxValue for unbounded text.
            Create.Table("RobotLogs")
                .InSchema("tmcore")
                .WithColumn("Id")
                    .AsGuid()
                    .NotNullable()
                    .PrimaryKey()
                .WithColumn("TestCaseLogId")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("Level")
                    .AsInt32()
                    .NotNullable()
                .WithColumn("Timestamp")
                    .AsDateTime()
                    .NotNullable()
                .WithColumn("ProcessName")
                    .AsString(int.MaxValue)
                    .Nullable()
                .WithColumn("RobotName")
                    .AsString(255)
                    .Nullable()
                .WithColumn("WindowsIdentity")
                    .AsString(int.MaxValue)
                    .Nullable()
                .WithColumn("Message")
                    .AsString(int.MaxValue)
                    .Nullable()
                .WithColumn("TenantId")
                    .AsGuid()
                    .NotNullable();

            this.AddFastGuidForColumn("tmcore", "RobotLogs", "Id");

            this.CreateFk("tmcore", String.Empty,
               "RobotLogs", "TestCaseLogId",
               "TestCaseLogs", "Id", true, true);

            // The index on TestCaseLogId supports fetching all robot log rows for one test case
            // log.
            Create.Index("IX_RobotLogs_TestCaseLogId")
                .OnTable("RobotLogs").InSchema("tmcore").OnColumn("TestCaseLogId");
        }

        public override void Down()
        {
            this.RemoveFastGuidForColumn("tmcore", "RobotLogs", "Id");

            Delete.Index("IX_RobotLogs_TestCaseLogId")
                .OnTable("RobotLogs")
                .InSchema("tmcore");

            Delete.Table("RobotLogs")
                .InSchema("tmcore");
        }
    }
}
