/*
 * Names the database schema, the two tables, a unique constraint and the columns used by the
 * connector's migrations. They are compile-time constants so migration code shares one spelling
 * instead of repeating string literals.
 */
namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations
{
    public static class MigrationConfig
    {
        /// <summary>
        /// These are const, so their values are copied into calling assemblies at compile time.
        /// Changing one means those callers must be rebuilt before they see the new name.
        /// </summary>
        public const string Schema = "tmsap";

        public const string TableConnections = "Connections";
        public const string TableBackgroundTasks = "BackgroundTasks";

        /// <summary>
        /// Constraint name, kept here so migrations can refer to it by the same identifier.
        /// </summary>
        public const string UniqueConstraintToken = "UC_Token";

        public const string ColumnUserRatio = "UserRatio";
        public const string ColumnExecutionRatio = "ExecutionRatio";
        public const string ColumnTimeRatio = "TimeRatio";
        public const string ColumnObjectRatio = "ObjectRatio";
        public const string ColumnIntensityRatio = "IntensityRatio";
        public const string ColumnId = "Id";
        public const string DataSource = "DataSource";
        public const string IPAddress = "IPAddress";
        public const string SystemName = "SystemName";
        public const string SystemNumber = "SystemNumber";
        public const string Client = "Client";
        public const string UserName = "UserName";
        public const string Password = "Password";
        public const string PollingInterval = "PollingInterval";
        public const string TimeUnit = "TimeUnit";

        public const string LastRequirementsPolling = "LastRequirementsPolling";
        public const string TmProjectId = "TmProjectId";
        public const string TenantId = "TenantId";
        public const string FileName = "FileName";
        public const string AttachmentId = "AttachmentId";
        public const string Token = "Token";
    }
}
