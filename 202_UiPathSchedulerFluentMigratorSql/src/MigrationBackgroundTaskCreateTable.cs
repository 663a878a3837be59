/*
 * Base for the first background task migration. Up creates the task table, when no object of that
 * name exists, with a nonclustered primary key on Id, a clustered index on Status, ScheduledTime,
 * Priority and Id, and a CorrelationId index. Down drops the table. A subclass fixes the table,
 * the schema and the generic key types.
 */
using FluentMigrator;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public abstract class MigrationBackgroundTaskCreateTable<TTask, TTenantKey, TUserKey>
        : Migration
        where TTask: class, IBackgroundTaskInfo, new()
    {
        protected readonly string _tableName;
        protected readonly string _tableSchema;
        protected readonly string _tenantKeySqlTypeName;
        protected readonly string _userKeySqlTypeName;

        public MigrationBackgroundTaskCreateTable(
            string tableName,
            string tableSchema = "dbo")
        {
            _tableName = tableName;
            _tableSchema = tableSchema;

            // The tenant and user key CLR types are turned into SQL type names once, here, and
            // used as the TenantId and UserId column types.
            _tenantKeySqlTypeName = SqlDbTypeConverter.GetSqlDbTypeName(
                    typeof(TTenantKey));

            _userKeySqlTypeName = SqlDbTypeConverter.GetSqlDbTypeName(
                    typeof(TUserKey));
        }

        public override void Up()
        {
            // Rows are stored ordered by Status, then ScheduledTime, then Priority, with Id last
            // in the key, so rows of one status sit together in time order. Only the CREATE TABLE
            // is guarded by OBJECT_ID, and the CREATE INDEX batches after it carry no check.
            Execute.Sql($@"
IF OBJECT_ID('{_tableSchema}.{_tableName}') IS NULL
CREATE TABLE {_tableSchema}.{_tableName}(
    Id BIGINT NOT NULL IDENTITY(1, 1),
    UniqueId UNIQUEIDENTIFIER NOT NULL,
    TenantId {_tenantKeySqlTypeName} NULL,
    UserId {_userKeySqlTypeName} NULL,
    CorrelationId UNIQUEIDENTIFIER NULL,
    HandlerType NVARCHAR(256) NOT NULL,
    Arguments NVARCHAR(MAX) NOT NULL,
    Priority INT NOT NULL,
    Status INT NOT NULL,
    RequiresTransaction BIT NOT NULL DEFAULT(0),
    TimeoutSeconds INT NULL,
    MaxRetries INT NULL,
    RetryCount INT NOT NULL DEFAULT(0),
    CreationTime DATETIME NOT NULL,
    ScheduledTime DATETIME NOT NULL,
    AcquiredBy UNIQUEIDENTIFIER NULL,
    AcquiredTime DATETIME NULL,
    LeaseTime DATETIME NULL,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    CONSTRAINT PK_{_tableName} PRIMARY KEY NONCLUSTERED (Id)
)
GO

CREATE CLUSTERED INDEX IX_{_tableName}_Status_ScheduledTime_Priority ON {_tableSchema}.{_tableName}(Status, ScheduledTime, Priority, Id);
GO

CREATE NONCLUSTERED INDEX IX_{_tableName}_CorrelationId ON {_tableSchema}.{_tableName}([CorrelationId]) INCLUDE ([Status]);
GO"
                );
        }

        public override void Down()
        {
            Execute.Sql($@"
IF OBJECT_ID('{_tableSchema}.{_tableName}') IS NOT NULL
DROP TABLE {_tableSchema}.{_tableName}");
        }
    }

}
