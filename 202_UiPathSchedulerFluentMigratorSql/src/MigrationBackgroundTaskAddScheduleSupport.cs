/*
 * Base for a migration that adds a nullable ScheduleId column with a filtered index to an existing
 * background task table and turns the CorrelationId index into a filtered one. Down reverses all
 * three changes. A subclass supplies the table name, the schema and its Migration attribute. The
 * column change and the ScheduleId index are guarded by catalog checks.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public abstract class MigrationBackgroundTaskAddScheduleSupport<TTask, TTenantKey, TUserKey>
        : global::FluentMigrator.Migration
        where TTask: class, IBackgroundTaskInfo, new()
    {
        protected readonly string _tableName;
        protected readonly string _tableSchema;
        protected readonly string _indexName;

        protected MigrationBackgroundTaskAddScheduleSupport(
            string tableName,
            string tableSchema = "dbo")
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
            // For table Tasks this gives IX_Tasks_ScheduleId.
            _indexName = "IX_" + tableName + "_ScheduleId";
        }

        public override void Up()
        {
            // The CorrelationId index from the table creation migration is rebuilt with WHERE
            // CorrelationId IS NOT NULL, which leaves rows without a correlation out of the index.
            // The drop is guarded and the create is not, so after Up the index exists in its
            // filtered form.
            Execute.Sql($@"
            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'ScheduleId') IS NULL
                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    ADD ScheduleId UNIQUEIDENTIFIER NULL
            GO

            IF NOT EXISTS(SELECT * FROM sys.indexes WHERE name = '{_indexName}' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                CREATE NONCLUSTERED INDEX [{_indexName}] ON {_tableSchema}.{_tableName}
                (
	                [ScheduleId] ASC
                )
                INCLUDE ([Status]) 
                WHERE ([ScheduleId] IS NOT NULL)

            GO 

            IF EXISTS(SELECT * FROM sys.indexes WHERE name = 'IX_{_tableName}_CorrelationId' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                DROP INDEX {_tableSchema}.{_tableName}.IX_{_tableName}_CorrelationId

            CREATE NONCLUSTERED INDEX IX_{_tableName}_CorrelationId ON {_tableSchema}.{_tableName}([CorrelationId]) INCLUDE ([Status]) WHERE ([CorrelationId] IS NOT NULL);
            ");
        }
        public override void Down()
        {
            // The ScheduleId index must go before its column. The CorrelationId index is then
            // rebuilt without a filter, matching its definition in the table creation migration.
            Execute.Sql($@"
            IF EXISTS(SELECT * FROM sys.indexes  WHERE name = '{_indexName}' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                DROP INDEX {_tableSchema}.{_tableName}.{_indexName}

            GO

            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'ScheduleId') IS NOT NULL
                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    DROP COLUMN ScheduleId

            GO

            IF EXISTS(SELECT * FROM sys.indexes WHERE name = 'IX_{_tableName}_CorrelationId' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                DROP INDEX {_tableSchema}.{_tableName}.IX_{_tableName}_CorrelationId

            CREATE NONCLUSTERED INDEX IX_{_tableName}_CorrelationId ON {_tableSchema}.{_tableName}([CorrelationId]) INCLUDE ([Status]);

            ");
        }
    }
}
