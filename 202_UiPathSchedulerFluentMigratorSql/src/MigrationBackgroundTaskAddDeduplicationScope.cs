/*
 * Base for a migration that adds a nullable DeduplicationScope column and an ActivationRequests
 * counter defaulting to 0 to an existing background task table, plus a filtered index on
 * DeduplicationScope and HandlerType. A subclass supplies the table name, the schema and its
 * Migration attribute. Up and Down check the catalog before each change, so they can run against a
 * table already partly in the target state.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public abstract class MigrationBackgroundTaskAddDeduplicationScope
        <TTask, TTenantKey, TUserKey>
        : global::FluentMigrator.Migration
        where TTask: class, IBackgroundTaskInfo, new()
    {
        protected readonly string _tableName;
        protected readonly string _tableSchema;
        protected readonly string _indexName;

        protected MigrationBackgroundTaskAddDeduplicationScope(
            string tableName,
            string tableSchema = "dbo")
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
            // For table Tasks this yields IX_Tasks_DeduplicationScope_HandlerType, and Up and Down
            // must build the same name to find the index.
            _indexName = "IX_" + _tableName + "_DeduplicationScope_HandlerType";
        }

        public override void Up()
        {
            // GO starts a new batch, so the index statement, which names the new column, is
            // compiled after the column exists. The index holds only rows that have a scope and
            // carries Status, so lookups by scope and handler can read the status from the index
            // alone.
            Execute.Sql($@"
            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'DeduplicationScope') IS NULL
                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    ADD DeduplicationScope NVARCHAR(256) NULL
            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'ActivationRequests') IS NULL
                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    ADD ActivationRequests INT NOT NULL DEFAULT(0)
            GO

            IF NOT EXISTS(SELECT * FROM sys.indexes WHERE name = '{_indexName}' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                CREATE NONCLUSTERED INDEX [{_indexName}] ON {_tableSchema}.{_tableName}
                (
	                [DeduplicationScope] ASC,
	                [HandlerType] ASC
                )
                INCLUDE([Status]) 
                WHERE ([DeduplicationScope] IS NOT NULL)
            ");
        }
        public override void Down()
        {
            // The index is dropped first because SQL Server will not drop a column that an index
            // uses. DEFAULT(0) created a system-named constraint, so its name is looked up in
            // sys.default_constraints and dropped through dynamic SQL before ActivationRequests
            // can go.
            Execute.Sql($@"
            IF EXISTS(SELECT * FROM sys.indexes  WHERE name = '{_indexName}' AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                DROP INDEX {_tableSchema}.{_tableName}.{_indexName}
            GO
            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'DeduplicationScope') IS NOT NULL
                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    DROP COLUMN DeduplicationScope
            IF COL_LENGTH('{_tableSchema}.{_tableName}', 'ActivationRequests') IS NOT NULL
              BEGIN
                DECLARE @ConstraintName nvarchar(200)
                SELECT @ConstraintName = Name FROM sys.default_constraints
                WHERE PARENT_OBJECT_ID = OBJECT_ID('{_tableSchema}.{_tableName}')
                AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
                                        WHERE NAME = 'ActivationRequests'
                                        AND object_id = OBJECT_ID('{_tableSchema}.{_tableName}'))
                IF @ConstraintName IS NOT NULL                  
				  EXEC('ALTER TABLE [{_tableSchema}].[{_tableName}] DROP CONSTRAINT ' + @ConstraintName)

                ALTER TABLE [{_tableSchema}].[{_tableName}] 
                    DROP COLUMN ActivationRequests     
               END
            ");
        }
    }
}
