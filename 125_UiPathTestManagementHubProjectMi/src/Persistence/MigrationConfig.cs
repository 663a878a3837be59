/*
 * Gathers the persistence names and limits used by the project migration store in one place. It
 * holds the database schema, table names, column names, string length limits and index names.
 * Keeping them as constants lets mappings and queries use the same literal everywhere. Renaming a
 * value here changes the name the code expects in the database.
 */
namespace UiPath.TestManagementHub.ProjectMigration.Persistence
{
    public static class MigrationConfig
    {
        /// <summary>
        /// Every table listed below belongs to this one schema, so a change here moves all of them
        /// together.
        /// </summary>
        public const string Schema = "tmprojectmigration";

        /// <summary>
        /// The background task table sits next to the migration tables in the same schema.
        /// </summary>
        public const string TableBackgroundTasks = "BackgroundTasks";
        public const string TableProjectMigrationJobs = "ProjectMigrationJobs";
        public const string TableProjectMigrationAttachments = "ProjectMigrationAttachments";
        public const string TableProjectMigrationStepLog = "ProjectMigrationStepLog";
        public const string TableObjectMigrationLog = "ObjectMigrationLog";

        /// <summary>
        /// Column names are shared across tables by name, so Id, Created, TenantId and similar
        /// entries can serve more than one table.
        /// </summary>
        public const string ColumnId = "Id";
        public const string ColumnType = "Type";
        public const string ColumnStatus = "Status";
        public const string ColumnProjectDetails = "ProjectDetails";
        public const string ColumnObjectCountDetails = "ObjectCountDetails";
        public const string ColumnOptions = "Options";
        public const string ColumnSchemaVersion = "SchemaVersion";
        public const string ColumnTMPackageId = "TMPackageId";
        public const string ColumnPackageName = "PackageName";
        public const string ColumnPackageSize = "PackageSize";
        public const string ColumnChunkSize = "ChunkSize";
        public const string ColumnRetryCount = "RetryCount";
        public const string ColumnPurgeStatus = "PurgeStatus";
        public const string ColumnCreated = "Created";
        public const string ColumnUpdated = "Updated";
        public const string ColumnExecutionStarted = "ExecutionStarted";
        public const string ColumnExecutionFinished = "ExecutionFinished";
        public const string ColumnCreatedBy = "CreatedBy";
        public const string ColumnUpdatedBy = "UpdatedBy";
        public const string ColumnProjectId = "ProjectId";
        public const string ColumnTenantId = "TenantId";
        public const string ColumnDetails = "Details";
        public const string ColumnFileName = "FileName";
        public const string ColumnFileSize = "FileSize";
        public const string ColumnFolder = "Folder";
        public const string ColumnIsChunk = "IsChunk";
        public const string ColumnLocation = "Location";
        public const string ColumnObjectId = "ObjectId";
        public const string ColumnObjectType = "ObjectType";
        public const string ColumnStorageClientProviderType = "StorageClientProviderType";

        /// <summary>
        /// This group covers the job foreign key and the per-step and per-object log data, such as
        /// the old and new object identifiers.
        /// </summary>
        public const string ColumnProjectMigrationJobId = "ProjectMigrationJobId";
        public const string ColumnMigrationStep = "MigrationStep";
        public const string ColumnEntityType = "EntityType";
        public const string ColumnObjectCount = "ObjectCount";
        public const string ColumnOldObjectIdentifier = "OldObjectIdentifier";
        public const string ColumnNewObjectIdentifier = "NewObjectIdentifier";
        public const string ColumnEntityName = "EntityName";
        public const string ColumnObjectJson = "ObjectJson";
        public const string ColumnTMRelativeUrl = "TMRelativeUrl";

        /// <summary>
        /// ExpiryTime and HandlerType stand alone, apart from the job, attachment and log column
        /// groups.
        /// </summary>
        public const string ColumnExpiryTime = "ExpiryTime";

        public const string ColumnHandlerType = "HandlerType";


        /// <summary>
        /// These limits are declared out of size order. Sorted, they run VeryShort 128, Short 256,
        /// Medium 1024, Large 2048 and VeryLarge 5000.
        /// </summary>
        public const int MaxSizeVeryLargeString = 5000;
        public const int MaxSizeLargeString = 2048;
        public const int MaxSizeVeryShortString = 128;
        public const int MaxSizeShortString = 256;
        public const int MaxSizeMediumString = 1024;

        /// <summary>
        /// Index names paired with the tables above: unique indexes for attachments, step log and
        /// object log, plus non-clustered indexes for object logs and jobs.
        /// </summary>
        public const string IXUniqueProjectMigrationAttachments = "IX_Unique_ProjectMigrationAttachments";
        public const string IXUniqueProjectMigrationStepLog = "IX_Unique_ProjectMigrationStepLog";

        public const string IXUniqueObjectMigrationLog = "IX_Unique_ObjectMigrationLog";
        public const string IXNonClusteredObjectMigrationLogs = "IX_NonClustered_ObjectMigrationLog";
        public const string IXNonClusteredProjectMigrationJobs = "IX_NonClusteredProjectMigrationJobs";
    }
}
