/*
 * Names the database schema, tables and columns used by the tenant decommission store, along with
 * string size limits. Keeping the names as constants keeps the mapping code and the queries in
 * step.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Persistence
{
    public static class MigrationConfig
    {
        /// <summary>
        /// All three tables listed below belong to this schema.
        /// </summary>
        public const string Schema = "tenantdecom";
        public const string TableBackgroundTasks = "BackgroundTasks";
        public const string TableTenantDecommissionJobs = "TenantDecommissionJobs";
        public const string TableTenantDecommissionLogs = "TenantDecommissionLogs";

        public const string ColumnId = "Id";
        public const string ColumnOperationId = "OperationId";
        public const string ColumnTenantId = "TenantId";
        public const string ColumnCallbackurl = "CallbackUrl";
        public const string ColumnOrganizationId = "OrganizationId";
        public const string ColumnDeletionTime = "DeletionTime";
        public const string ColumnRetryCount = "RetryCount";
        public const string ColumnStatus = "Status";
        public const string ColumnErrorDetails = "ErrorDetails";
        public const string ColumnCreated = "Created";
        public const string ColumnUpdated = "Updated";
        public const string ColumnCreatedBy = "CreatedBy";
        public const string ColumnUpdatedBy = "UpdatedBy";

        /// <summary>
        /// These column names belong to the decommission log table; the entries written by the
        /// processors fill ExecutionStarted through TenantDecommissionJobId.
        /// </summary>
        public const string ColumnExecutionStarted = "ExecutionStarted";
        public const string ColumnExecutionFinished = "ExecutionFinished";
        public const string ColumnProcessorName = "ProcessorName";
        public const string ColumnRowCount = "RowCount";
        public const string ColumnObjectName = "ObjectName";
        public const string ColumnTenantDecommissionJobId = "TenantDecommissionJobId";

        /// <summary>
        /// 5,000 is the limit passed when error details are built in the handler and in both delete
        /// processors shown.
        /// </summary>
        public const int MaxSizeVeryLargeString = 5_000;
        public const int MaxSizeLargeString = 2048;
        public const int MaxSizeVeryShortString = 128;
    }
}
