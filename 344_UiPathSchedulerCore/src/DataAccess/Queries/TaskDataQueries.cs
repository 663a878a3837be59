/*
 * Builds the SQL for the task data table once in the constructor and returns it as parameterized
 * SqlQuery objects. Most updates only touch a task whose ResultStatus is null or Continue. Once a
 * final result is written, its arguments, reference, flow, result and cancellation flag stay as
 * they are. Creating a task uses one of two inserts, depending on whether the caller chose the id.
 * External tasks are completed by reference through an insert-or-update batch.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.DataAccess.Queries
{
    internal class TaskDataQueries
    {
        #region Sql Query Templates

        private string _qGetById;
        private string _qInsert;
        private string _qInsertExplicitId;
        private string _qTrySetStarted;
        private string _qUpdateResult;
        private string _qUpdateArguments;
        private string _qUpdateReference;
        private string _qUpdateTaskFlowId;
        private string _qSetCancellationRequested;
        private string _qSetExternalTaskCompleteTemplate;
        private string _qSetExternalTaskCompleteWithTenant;
        private string _qSetExternalTaskCompleteNullTenant;
        private string _qDeleteById;
        private string _qGetNewId;

        #endregion

        public TaskDataQueries(ISqlObject taskDataStoreObject, IDbTypeInfo dateTimeType)
        {
            TaskDataStoreObject = taskDataStoreObject;
            DateTimeType = dateTimeType;

            BuildQueries();
        }

        #region Properties

        public ISqlObject TaskDataStoreObject { get; }

        public IDbTypeInfo DateTimeType { get; }

        /// <summary>
        /// A null store object gives a null name here, but BuildQueries dereferences the store
        /// object for NewIdExpression, so construction then throws NullReferenceException.
        /// </summary>
        private string TaskDataTableName => TaskDataStoreObject?.FullyQualifiedObjectName;

        #endregion

        public SqlQuery GetByIdQuery(Guid id)
        {
            var query = new SqlQuery(_qGetById)
                .AddParameter("Id", id);

            return query;
        }

        /// <summary>
        /// A non-empty Guid selects the insert that writes Id and adds the Id parameter; Guid.Empty
        /// lets the database assign the id. Both texts return the stored id through OUTPUT
        /// inserted.Id.
        /// </summary>
        public SqlQuery CreateQuery(ITaskDataInfo taskData)
        {
            var query = new SqlQuery(taskData.Id != default ? _qInsertExplicitId : _qInsert)
                .AddParameter("TenantId", taskData.TenantKey)
                .AddParameter("TaskType", taskData.TaskType)
                .AddParameter("Name", taskData.Name)
                .AddParameter("Arguments", taskData.Arguments)
                .AddParameter("Options", taskData.Options)
                .AddParameter("Reference", taskData.Reference)
                .AddParameter("TaskFlowId", taskData.TaskFlowId)
                .AddParameter("CreationTime", taskData.CreationTime);
            if (taskData.Id != default)
            {
                query.AddParameter("Id", taskData.Id);
            }

            return query;
        }

        public SqlQuery TrySetStartedQuery(Guid id)
        {
            var query = new SqlQuery(_qTrySetStarted)
                .AddParameter("Id", id)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        /// <summary>
        /// Writing Continue keeps the task open for later updates; any other status closes it. No
        /// row changes when the task is already final.
        /// </summary>
        public SqlQuery UpdateResultQuery(Guid id, TaskResultStatus resultStatus, string resultValue)
        {
            var query = new SqlQuery(_qUpdateResult)
                .AddParameter("Id", id)
                .AddParameter("ResultStatus", resultStatus)
                .AddParameter("ResultValue", resultValue)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        public SqlQuery UpdateArgumentsQuery(Guid id, string arguments)
        {
            var query = new SqlQuery(_qUpdateArguments)
                .AddParameter("Id", id)
                .AddParameter("Arguments", arguments);

            return query;
        }

        public SqlQuery UpdateReferenceQuery(Guid id, string reference)
        {
            var query = new SqlQuery(_qUpdateReference)
                .AddParameter("Id", id)
                .AddParameter("Reference", reference);

            return query;
        }

        public SqlQuery UpdateTaskFlowIdQuery(Guid id, Guid? taskFlowId)
        {
            var query = new SqlQuery(_qUpdateTaskFlowId)
                .AddParameter("Id", id)
                .AddParameter("TaskFlowId", taskFlowId);

            return query;
        }

        public SqlQuery SetCancellationRequestedQuery(Guid id)
        {
            var query = new SqlQuery(_qSetCancellationRequested)
                .AddParameter("Id", id);

            return query;
        }

        /// <summary>
        /// TaskType is always bound as External and is used only when the batch has to insert a new
        /// row.
        /// </summary>
        public SqlQuery TrySetExternalTaskCompleteQuery(string reference, KeyValue tenantId, TaskResultStatus resultStatus, string resultValue)
        {
            var query = new SqlQuery(tenantId.HasValue() ? _qSetExternalTaskCompleteWithTenant : _qSetExternalTaskCompleteNullTenant)
                .AddParameter("TenantId", tenantId)
                .AddParameter("TaskType", TaskItemType.External)
                .AddParameter("Reference", reference)
                .AddParameter("ResultStatus", resultStatus)
                .AddParameter("ResultValue", resultValue)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        public SqlQuery DeleteByIdQuery(Guid id)
        {
            var query = new SqlQuery(_qDeleteById)
                .AddParameter("Id", id);

            return query;
        }

        /// <summary>
        /// The expression comes from the store object; with no FROM clause, the select returns that
        /// single value.
        /// </summary>
        public SqlQuery GetNewIdQuery()
        {
            return new SqlQuery(_qGetNewId);
        }

        #region Methods

        private void BuildQueries()
        {
            _qGetById = $@"SELECT * FROM {TaskDataTableName} WHERE Id = @Id";

            _qInsert = $@"
INSERT INTO {TaskDataTableName}(TenantId, TaskType, Name, Arguments, Options, Reference, TaskFlowId, CreationTime)
OUTPUT inserted.Id
VALUES (@TenantId, @TaskType, @Name, @Arguments, @Options, @Reference, @TaskFlowId, @CreationTime)";

            _qInsertExplicitId = $@"
INSERT INTO {TaskDataTableName}(Id, TenantId, TaskType, Name, Arguments, Options, Reference, TaskFlowId, CreationTime)
OUTPUT inserted.Id
VALUES (@Id, @TenantId, @TaskType, @Name, @Arguments, @Options, @Reference, @TaskFlowId, @CreationTime)";

            // StartTime is set only the first time and only while the task is unfinished. The
            // WHERE tests Id alone, so the current row is output for any existing task, finished
            // or not. Example: a task with ResultStatus null and no StartTime gets SystemNow, and
            // a second call keeps that first value.
            _qTrySetStarted = $@"
UPDATE {TaskDataTableName}
SET
    StartTime =
        CASE
            WHEN ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue} THEN ISNULL(StartTime, @SystemNow)
            ELSE StartTime
        END
OUTPUT INSERTED.*
WHERE Id = @Id";

            // StartTime keeps an earlier value and is filled only if the task never started, so a
            // task finished without starting gets equal start and end times.
            _qUpdateResult = $@"
UPDATE {TaskDataTableName}
SET ResultStatus = @ResultStatus, ResultValue = @ResultValue, StartTime = ISNULL(StartTime, @SystemNow), EndTime = @SystemNow
WHERE Id = @Id AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            _qUpdateArguments = $@"
UPDATE {TaskDataTableName}
SET Arguments = @Arguments
WHERE Id = @Id AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            _qUpdateReference = $@"
UPDATE {TaskDataTableName}
SET Reference = @Reference
WHERE Id = @Id AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            _qUpdateTaskFlowId = $@"
UPDATE {TaskDataTableName}
SET TaskFlowId = @TaskFlowId
WHERE Id = @Id AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            // Changes a row only the first time cancellation is requested on an unfinished task,
            // so a repeated call affects nothing.
            _qSetCancellationRequested = $@"
UPDATE {TaskDataTableName}
SET IsCancellationRequested = 1
WHERE Id = @Id AND IsCancellationRequested = 0 AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            // Looks the task up by Reference, always filtered by tenant here. With no match it
            // inserts an External task that is already finished, with creation, start and end all
            // at SystemNow. With a match it writes the result only if the task is not final;
            // otherwise no id is output.
            _qSetExternalTaskCompleteTemplate = $@"
DECLARE @Id UNIQUEIDENTIFIER
SELECT @Id = Id FROM {TaskDataTableName} WHERE Reference = @Reference AND {{0}}

IF (@Id IS NULL)
    INSERT INTO {TaskDataTableName}(TenantId, TaskType, Reference, ResultStatus, ResultValue, CreationTime, StartTime, EndTime)
    OUTPUT INSERTED.Id
    VALUES (@TenantId, @TaskType, @Reference, @ResultStatus, @ResultValue, @SystemNow, @SystemNow, @SystemNow)
ELSE
    UPDATE td
    SET ResultStatus = @ResultStatus, ResultValue = @ResultValue, StartTime = ISNULL(StartTime, @SystemNow), EndTime = @SystemNow
    OUTPUT INSERTED.Id
    FROM
        {TaskDataTableName} td
    WHERE td.Id = @Id AND (ResultStatus IS NULL OR ResultStatus = {(int)TaskResultStatus.Continue})";

            // The placeholder follows AND, so each variant supplies a complete predicate.
            _qSetExternalTaskCompleteWithTenant = string.Format(_qSetExternalTaskCompleteTemplate, $"TenantId = @TenantId");
            _qSetExternalTaskCompleteNullTenant = string.Format(_qSetExternalTaskCompleteTemplate, $"TenantId IS NULL");

            _qDeleteById = $@"DELETE {TaskDataTableName} WHERE Id = @Id";

            _qGetNewId = $"SELECT {TaskDataStoreObject.NewIdExpression}";
        }

        #endregion
    }
}
