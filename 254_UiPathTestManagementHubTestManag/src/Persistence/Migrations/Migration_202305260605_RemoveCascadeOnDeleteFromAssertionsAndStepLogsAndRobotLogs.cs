/*
 * Rebuilds the foreign keys that link the TestCaseLogId column of TestCaseLogAssertions,
 * TestStepLogs and RobotLogs to tmcore.TestCaseLogs.Id, changing their delete behaviour. Up and
 * Down walk the same three key names and tables. Both funnel into one shared routine that drops
 * the named key and then passes the same column pair to MigrationHelper.CreateFk, differing only
 * in the flags they pass. Up passes a null cascade flag with isAddingConstraint false, while Down
 * passes true for both.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305260605)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305260605_RemoveCascadeOnDeleteFromAssertionsAndStepLogsAndRobotLogs : Migration
    {
        /// <summary>
        /// Both Up and Down drop these keys by name, so each must name a key that exists on its
        /// table when the step runs.
        /// </summary>
        private readonly string _fkNameTestCaseLogAssertionsTable = "FK_TestCaseLogAssertions_TestCaseLogId_TestCaseLogs_Id";
        private readonly string _fkNameTestStepLogsTable = "FK_TestStepLogs_TestCaseLogId_TestCaseLogs_Id";
        private readonly string _fkNameTestRobotLogsTable = "FK_RobotLogs_TestCaseLogId_TestCaseLogs_Id";

        public override void Up()
        {
            RemoveCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestCaseLogAssertionsTable, "TestCaseLogAssertions");
            RemoveCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestStepLogsTable, "TestStepLogs");
            RemoveCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestRobotLogsTable, "RobotLogs");
        }

        public override void Down()
        {
            AddCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestCaseLogAssertionsTable, "TestCaseLogAssertions");
            AddCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestStepLogsTable, "TestStepLogs");
            AddCascadeDeleteWhenTestCaseLogDeleted(_fkNameTestRobotLogsTable, "RobotLogs");
        }

        private void RemoveCascadeDeleteWhenTestCaseLogDeleted(string currentFkName, string fromTable)
            => AlterCascadeDeleteWhenTestCaseLogDeleted(currentFkName, fromTable);

        private void AddCascadeDeleteWhenTestCaseLogDeleted(string currentFkName, string fromTable)
            => AlterCascadeDeleteWhenTestCaseLogDeleted(currentFkName, fromTable, true);

        private void AlterCascadeDeleteWhenTestCaseLogDeleted(string currentFkName, string fromTable, bool isAdd = false)
        {
            // The old key is dropped first so the table has no constraint on TestCaseLogId when
            // CreateFk adds the replacement.
            Delete.ForeignKey(currentFkName).OnTable(fromTable).InSchema("tmcore");

            Migration_202305260605_RemoveCascadeOnDeleteFromAssertionsAndStepLogsAndRobotLogs sut = this;
            string schemaName = "tmcore";
            string foreignKeyName = string.Empty;
            string primaryTable = fromTable;
            string primaryColumn = "TestCaseLogId";
            string referencedTable = "TestCaseLogs";
            string referencedColumn = "Id";
            // When isAdd is true (Down), the cascade flag is true. When it is false (Up), the flag
            // is null rather than false, so Up passes no explicit cascade value.
            bool? isCascadeDelete = isAdd ? true : null;
            bool isAddingConstraint = isAdd;
            MigrationHelper.CreateFk(sut, schemaName, foreignKeyName, primaryTable, primaryColumn, referencedTable, referencedColumn, isCascadeDelete, isAddingConstraint);
        }
    }
}
