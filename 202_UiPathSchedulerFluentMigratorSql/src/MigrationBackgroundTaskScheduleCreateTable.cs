/*
 * Base for the migration that creates the schedule table, keyed by a GUID Id whose default comes
 * from a SQL function the subclass can name, NEWID() unless another is passed. Up creates the
 * table only when no object of that name exists, and Down drops it. A subclass supplies the table,
 * the schema and the TTenantKey type, which becomes the TenantId column type.
 */
using FluentMigrator;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.DataAccess;
namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public abstract class MigrationBackgroundTaskScheduleCreateTable<TSchedule, TTenantKey> 
        : Migration
        where TSchedule : ScheduleInfo<TTenantKey>
    {
        protected readonly string _tableName;
        protected readonly string _tableSchema;
        protected readonly string _tenantKeySqlTypeName;

        public MigrationBackgroundTaskScheduleCreateTable(
            string tableName,
            string tableSchema = "dbo")
            : this(tableName, tableSchema, "NEWID()")
        {
        }
        /// <summary>
        /// The constructor always overwrites this initializer, so Up uses the
        /// guidGeneratorFunctionName argument. For example, passing NEWSEQUENTIALID() gives DEFAULT
        /// (NEWSEQUENTIALID()).
        /// </summary>
        protected readonly string _defaultPK = "NEWID()";

        public MigrationBackgroundTaskScheduleCreateTable(
            string tableName,
            string tableSchema,
            string guidGeneratorFunctionName)
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
            _tenantKeySqlTypeName = SqlDbTypeConverter.GetSqlDbTypeName(
                typeof(TTenantKey));

            _defaultPK = guidGeneratorFunctionName;
        }

        public override void Up()
        {
            // The defaults are named constraints, DF_Tasks_Id and DF_Tasks_Enabled for table
            // Tasks. Enabled defaults to 1, so a new schedule is enabled unless the insert
            // supplies a value.
            Execute.Sql($@"
IF OBJECT_ID('[{_tableSchema}].[{_tableName}]') IS NULL
CREATE TABLE [{_tableSchema}].[{_tableName}](
    [Id] [UNIQUEIDENTIFIER] NOT NULL CONSTRAINT DF_{_tableName}_Id DEFAULT ({_defaultPK}),
    [Name] [NVARCHAR](128) NOT NULL,
    [Enabled] [BIT] NOT NULL CONSTRAINT DF_{_tableName}_Enabled DEFAULT (CONVERT([BIT],(1))),
    [TenantId] {_tenantKeySqlTypeName} NULL,
    [HandlerType] [NVARCHAR](256) NOT NULL,
    [Arguments] [NVARCHAR](MAX) NOT NULL,
    [ScheduleType] [NVARCHAR](128) NOT NULL,
    [Configuration] [NVARCHAR](MAX) NOT NULL,
    [StartTime] DATETIME NULL,
    [EndTime] DATETIME NULL,
    [ExecutingCount] [BIGINT] NULL,
    CONSTRAINT [PK_{_tableName}] PRIMARY KEY CLUSTERED ([Id] ASC)
) 
GO");
        }

        public override void Down()
        {
            Execute.Sql($@"
IF OBJECT_ID('{_tableSchema}.{_tableName}') IS NOT NULL
DROP TABLE {_tableSchema}.{_tableName}");
        }
    }

}
