/*
 * Names shared by the qTest connector's database migrations: the tmqtest schema and its table,
 * column and constraint names.
 */
namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations
{
    public static class MigrationConfig
    {
        public const string SCHEMA = "tmqtest";
        public const string TABLE_CONNECTIONS = "Connections";
        public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";
        public const string COLUMN_TOKEN = "Token";
        public const string COLUMN_PASSWORD = "Password";
        public const string COLUMN_USERNAME = "UserName";
        /// <summary>
        /// Built from the column name at compile time, giving UC_Token.
        /// </summary>
        public const string UNIQUE_CONSTRAINT_TOKEN = $"UC_{COLUMN_TOKEN}";

        public const string TABLE_REQUIREMENTS = "Requirements";
        public const string TABLE_TESTCASE = "TestCases";

        public const string TABLE_TESTEXECUTIONS = "TestExecutions";
        public const string TABLE_TESTCASELOGS = "TestCaseLogs";
        /// <summary>
        /// Resolves to PK_TestExecutions.
        /// </summary>
        public const string CONSTRAINT_TESTEXECUTION_PK = $"PK_{TABLE_TESTEXECUTIONS}";
        public const string ColumnRunId = "RunId";
        public const string ColumnTmTestExecutionId = "TmTestExecutionId";
        public const string CloumnConnectionId = "ConnectionId";
        public const string ColumnTmTestCaseId = "TmTestCaseId";
        public const string ColumnVariationId = "VariationId";
    }
}
