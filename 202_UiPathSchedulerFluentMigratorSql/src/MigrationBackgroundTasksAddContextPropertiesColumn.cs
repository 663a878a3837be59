/*
 * Base for the migration that adds a nullable ContextProperties text column to the background task
 * table and removes it on Down. It uses the FluentMigrator fluent API rather than raw SQL.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public abstract class MigrationBackgroundTasksAddContextPropertiesColumn
        <TTask, TTenantKey, TUserKey>
        : global::FluentMigrator.Migration
        where TTask: class, IBackgroundTaskInfo, new()
    {
        protected const string CONTEXT_PROPERTIES_COLUMN_NAME = "ContextProperties";

        protected readonly string _tableName;
        protected readonly string _tableSchema;

        public MigrationBackgroundTasksAddContextPropertiesColumn(
            string tableName,
            string tableSchema = "dbo")
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
        }

        public override void Up()
        {
            // int.MaxValue asks for an unbounded string, NVARCHAR(MAX) on SQL Server. No existence
            // check comes first, so Up expects the column to be absent.
            Alter.Table(_tableName)
                .InSchema(_tableSchema)
                .AddColumn(CONTEXT_PROPERTIES_COLUMN_NAME)
                .AsString(int.MaxValue)
                .Nullable();
        }

        public override void Down()
        {
            Delete.Column(CONTEXT_PROPERTIES_COLUMN_NAME)
                .FromTable(_tableName)
                .InSchema(_tableSchema);
        }
    }
}
