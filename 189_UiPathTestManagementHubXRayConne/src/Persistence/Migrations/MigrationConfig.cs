/*
 * Names used by the connector's database migrations: the tmxray schema, its five tables, a unique
 * constraint name and shared column names. Both upper-case and Pascal-case identifiers appear
 * here. Only the string values reach the database, so renaming an identifier is harmless, but
 * changing a value would no longer match existing tables.
 */
namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    public static class MigrationConfig
    {
        public const string SCHEMA = "tmxray";
        public const string TABLE_CONNECTIONS = "Connections";
        public const string TABLE_TESTCASES = "TestCases";
        public const string TABLE_TESTEXECUTIONS = "TestExecutions";
        public const string TABLE_TESTCASELOGS = "TestCaseLogs";
        public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";

        public const string UNIQUE_CONSTRAINT_TOKEN = "UC_Token";

        public const string COLUMN_USERNAME = "UserName";
        public const string COLUMN_PASSWORD = "Password";
        public const string COLUMN_TOKEN = "Token";
        public const string ColumnCloudApiToken = "CloudApiToken";
        public const string ColumnRunId = "RunId";
        public const string ColumnTestExecutionId = "TestExecutionId";
        public const string ColumnTestCaseId = "TestCaseId";
        public const string ColumnVariationId = "VariationId";
    }
}
