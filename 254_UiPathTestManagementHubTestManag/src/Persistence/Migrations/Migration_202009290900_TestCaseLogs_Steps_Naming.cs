/*
 * Renames keys inside the text stored in TestCaseLogs.TestStepLogs, running one REPLACE update for
 * each pair in _columnNameChanges. Up maps each FromName to its ToName, and Down maps back, so a
 * single list drives both directions and must stay symmetric.
 */
using FluentMigrator;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    //To update step log column names to camelCase
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009290900)]
    public class Migration_202009290900_TestCaseLogs_Steps_Naming : Migration
    {
        /// <summary>
        /// Each pair is a snake_case key and its camelCase replacement. Adding a pair here changes
        /// both Up and Down.
        /// </summary>
        private readonly List<(string FromName, string ToName)> _columnNameChanges = new List<(string FromName, string ToName)>
        {
            ("action_type","actionType"),
            ("expected_result","expectedResult"),
            ("clipboard_data","clipboardData"),
            ("has_error","hasError"),
            ("order_no","orderNo"),
            ("test_case_id","testCaseId"),
            ("attachment_id","attachmentId")
        };

        public override void Up()
        {
            foreach (var (FromName, ToName) in _columnNameChanges)
            {
                // The pattern matches the quoted name followed by a colon, so "has_error": becomes
                // "hasError":. This limits the replacement to key-shaped text. The WHERE clause
                // skips rows whose log is null or empty.
                Execute.Sql($"UPDATE [tmcore].[TestCaseLogs] SET TestStepLogs = REPLACE (TestStepLogs, '\"{FromName}\":', '\"{ToName}\":') WHERE ISNULL(TestStepLogs, '') <> ''");
            }
        }

        public override void Down()
        {
            foreach (var (FromName, ToName) in _columnNameChanges)
            {
                // The pair is swapped here, so "hasError": turns back into "has_error":.
                Execute.Sql($"UPDATE [tmcore].[TestCaseLogs] SET TestStepLogs = REPLACE (TestStepLogs, '\"{ToName}\":', '\"{FromName}\":') WHERE ISNULL(TestStepLogs, '') <> ''");
            }
        }
    }
}
