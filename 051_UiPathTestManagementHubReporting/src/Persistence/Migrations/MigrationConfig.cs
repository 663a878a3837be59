/*
 * Holds shared names for the reporting database: one schema, four table names, the column names
 * and two string length limits. Migrations and mappings can use these constants so that names
 * agree across the code.
 */
namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    public static class MigrationConfig
    {
        /// <summary>
        /// All four tables listed below are meant to live in this schema.
        /// </summary>
        public const string SCHEMA = "tmrep";

        public const string TableBackgroundTasks = "BackgroundTasks";
        public const string TableProjectSummaries = "ProjectSummaries";
        public const string TableExecutionResults = "ExecutionResults";
        public const string TableInsightsRequests = "InsightsRequests";

        /// <summary>
        /// Column names are shared across tables, so a single constant such as ProjectId serves
        /// every table that has that column.
        /// </summary>
        public const string ColumnId = "Id";
        public const string ColumnPassed = "Passed";
        public const string ColumnProjectId = "ProjectId";
        public const string ColumnTenantId = "TenantId";
        public const string ColumnCreated = "Created";
        public const string ColumnCreatedBy = "CreatedBy";
        public const string ColumnUpdated = "Updated";
        public const string ColumnUpdatedBy = "UpdatedBy";
        public const string ColumnReportType = "ReportType";
        public const string ColumnRequestOptions = "RequestOptions";
        public const string ColumnFileName = "FileName";
        public const string ColumnAttachmentId = "AttachmentId";
        public const string ColumnStatus = "Status";
        public const string ColumnExecutionStarted = "ExecutionStarted";
        public const string ColumnExecutionFinished = "ExecutionFinished";

        /// <summary>
        /// Length limits for string columns, used in the maximum-length settings of migrations.
        /// </summary>
        public const int MaxSizeVeryLargeString = 5000;
        public const int MaxSizeShortString = 256;
    }
}
