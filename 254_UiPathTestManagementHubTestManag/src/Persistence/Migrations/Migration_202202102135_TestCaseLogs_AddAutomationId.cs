/*
 * Adds a nullable AutomationId Guid to tmcore.TestCaseLogs and backfills it from each log's test
 * case, only for logs whose test execution has ExecutionType 1; Down drops the column.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202202102135)]
    [ExcludeFromCodeCoverage]
    public class Migration_202202102135_TestCaseLogs_AddAutomationId : Migration
    {
        private const string Column_Name = "AutomationId";

        public override void Up()
        {
            // Nullable with a null default, so the column can be added to a table that already has
            // rows.
            Create
                .Column(Column_Name)
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsGuid()
                .Nullable()
                .WithDefaultValue(null);

            // The inner joins leave AutomationId null for logs without a matching TestCases or
            // TestExecutions row; a log whose execution has ExecutionType 0 is likewise filtered
            // out and stays null.
            string sql = @$"UPDATE TCL
                                             SET
                                                TCL.AutomationId = TC.AutomationId
                                             FROM tmcore.TestCaseLogs AS TCL
                                             INNER JOIN tmcore.TestCases AS TC
                                                ON TCL.TestCaseId = TC.Id
                                             INNER JOIN tmcore.TestExecutions AS TE
                                                ON TCL.TestExecutionId = TE.Id
                                             WHERE TE.ExecutionType = 1;";

            Execute.Sql(sql);
        }

        public override void Down()
        {
            Delete.Column(Column_Name).FromTable("TestCaseLogs").InSchema("tmcore");
        }
    }
}
