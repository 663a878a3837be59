/*
 * Builds the SQL for the awaiter table and its joins to the task data table once per instance, and
 * hands it out as parameterized SqlQuery objects. The constructor stores the two table objects and
 * the tenancy flag, then calls BuildQueries to fill every private query field. Each public method
 * only picks a prebuilt text and binds values. Awaiter rows move from Pending to Ready, Completed
 * or Canceled: single awaiters through the ready-or-final and set-status queries, group rows
 * through the group queries. Ready rows reach Completed through SetReadyAwaiterAsCompletedQuery,
 * which also returns the continuation task to run.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.TaskFlows.Extensions;

namespace UiPath.Scheduler.Core.DataAccess.Queries
{
    internal class TaskAwaiterQueries
    {
        private const string AliasT = "a";

        /// <summary>
        /// When false, the ready-or-final query matches awaiters by AwaitedId alone, and the
        /// triggering-task query filters by tenant only on the reference lookup.
        /// </summary>
        private readonly bool _strictTenancyFiltering;

        /// <summary>
        /// Refers to the alias td, so any query that embeds it must name the task data table td.
        /// </summary>
        private string _qResultStatusFinal;

        private string _qGetById;
        private string _qInsert;
        private string _qSetAwaiterStatus;
        /// <summary>
        /// Doubled braces in the interpolated templates leave {0}, {1} or {2} placeholders.
        /// string.Format fills them to make the WithTenant and NullTenant variants, so the SQL text
        /// must contain no other braces or formatting throws.
        /// </summary>
        private string _qSetReadyOrFinalTemplate;
        private string _qSetReadyOrFinalWithTenant;
        private string _qSetReadyOrFinalNullTenant;
        private string _qSetGroupReadyOrFinalWhenAll;
        private string _qSetGroupReadyOrFinalWhenAny;
        private string _qSetReadyAwaiterAsCompleted;
        private string _qGetTriggeringTasksTemplate;
        private string _qGetTriggeringTasksWithTenant;
        private string _qGetTriggeringTasksNullTenant;
        private string _qCheckAwaitedCompletionTemplate;
        private string _qCheckAwaitedCompletionWithTenant;
        private string _qCheckAwaitedCompletionNullTenant;
        private string _qGetPendingFlowInitializers;

        #region Constructors

        public TaskAwaiterQueries(ISqlObject awaiterStoreObject, ISqlObject taskDataStoreObject, IDbTypeInfo dateTimeType, bool strictTenancyFiltering = false)
        {
            AwaiterStoreObject = awaiterStoreObject;
            TaskDataStoreObject = taskDataStoreObject;
            DateTimeType = dateTimeType;
            _strictTenancyFiltering = strictTenancyFiltering;

            // BuildQueries reads the table names and the tenancy flag, so it must run after all of
            // them are assigned.
            BuildQueries();
        }

        #endregion

        #region Properties

        public ISqlObject TaskDataStoreObject { get; }

        public ISqlObject AwaiterStoreObject { get; }

        public IDbTypeInfo DateTimeType { get; }

        private string TaskDataTableName => TaskDataStoreObject.FullyQualifiedObjectName;

        private string AwaitersTableName => AwaiterStoreObject.FullyQualifiedObjectName;

        #endregion

        #region Queries

        public SqlQuery GetByIdQuery(Guid id)
        {
            var query = new SqlQuery(_qGetById)
                .AddParameter("Id", id);

            return query;
        }

        /// <summary>
        /// Id is not in the insert column list, so the database supplies it and OUTPUT inserted.Id
        /// returns it. Status is cast to int here, while the other enum values are passed as they
        /// are.
        /// </summary>
        public SqlQuery CreateQuery(IAwaiterInfo awaiter)
        {
            var query = new SqlQuery(_qInsert)
                .AddParameter("TenantId", awaiter.TenantKey)
                .AddParameter("AwaiterType", awaiter.AwaiterType)
                .AddParameter("AwaitedId", awaiter.AwaitedId)
                .AddParameter("AwaitedReference", awaiter.AwaitedReference)
                .AddParameter("GroupId", awaiter.GroupId)
                .AddParameter("ContinuationOptions", awaiter.ContinuationOptions)
                .AddParameter("ContinuationTaskId", awaiter.ContinuationTaskId)
                .AddParameter("TaskArgumentDelegateType", awaiter.TaskArgumentDelegateType)
                .AddParameter("TaskArgumentDelegateParams", awaiter.TaskArgumentDelegateParams)
                .AddParameter("Status", (int)awaiter.Status)
                .AddParameter("TaskFlowId", awaiter.TaskFlowId)
                .AddParameter("CreationTime", awaiter.CreationTime);

            return query;
        }

        /// <summary>
        /// Returns the changed row only when the awaiter is Pending or Ready and not already in the
        /// requested status. SystemTime.UtcNow is read when the query object is built, not when it
        /// runs.
        /// </summary>
        public SqlQuery TrySetAwaiterStatusQuery(Guid awaiterId, AwaiterStatus awaiterStatus)
        {
            var query = new SqlQuery(_qSetAwaiterStatus)
                .AddParameter("AwaiterId", awaiterId)
                .AddParameter("AwaiterStatus", awaiterStatus)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        public SqlQuery TrySetReadyOrFinalQuery(Guid awaitedId, KeyValue tenantId, ContinuationOptions continuationOptions)
        {
            var query = new SqlQuery(tenantId.HasValue() ? _qSetReadyOrFinalWithTenant : _qSetReadyOrFinalNullTenant)
                .AddParameter("AwaitedId", awaitedId)
                .AddParameter("TenantId", tenantId)
                .AddParameter("ContinuationOptionsFlag", continuationOptions)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        /// <summary>
        /// Only WhenAny and WhenAll have group queries; any other type throws ArgumentException
        /// before a query is built.
        /// </summary>
        public SqlQuery TrySetGroupReadyOrFinalQuery(Guid groupId, AwaiterType awaiterType)
        {
            string queryTemplate;
            switch (awaiterType)
            {
                case AwaiterType.WhenAny:
                    queryTemplate = _qSetGroupReadyOrFinalWhenAny;
                    break;
                case AwaiterType.WhenAll:
                    queryTemplate = _qSetGroupReadyOrFinalWhenAll;
                    break;
                default:
                    throw new ArgumentException("Invalid value for awaiterType");
            }

            var query = new SqlQuery(queryTemplate)
                .AddParameter("GroupId", groupId)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        public SqlQuery SetReadyAwaiterAsCompletedQuery(Guid awaiterId)
        {
            var query = new SqlQuery(_qSetReadyAwaiterAsCompleted)
                .AddParameter("AwaiterId", awaiterId)
                .AddParameter("SystemNow", SystemTime.UtcNow, DateTimeType);

            return query;
        }

        public SqlQuery GetTriggeringTasksQuery(Guid taskId, KeyValue tenantId)
        {
            var query = new SqlQuery(tenantId.HasValue() ? _qGetTriggeringTasksWithTenant : _qGetTriggeringTasksNullTenant)
                .AddParameter("TaskId", taskId)
                .AddParameter("TenantId", tenantId);

            return query;
        }

        public SqlQuery CheckAwaitedCompletionQuery(string awaitedIdentifier, TaskItemType awaitedType, KeyValue tenantId)
        {
            var query = new SqlQuery(tenantId.HasValue() ? _qCheckAwaitedCompletionWithTenant : _qCheckAwaitedCompletionNullTenant)
                .AddParameter("AwaitedIdentifier", awaitedIdentifier)
                .AddParameter("AwaitedType", awaitedType)
                .AddParameter("TenantId", tenantId);

            return query;
        }

        public SqlQuery GetPendingFlowInitializersQuery(Guid taskFlowId)
        {
            var query = new SqlQuery(_qGetPendingFlowInitializers)
                .AddParameter("TaskFlowId", taskFlowId);

            return query;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs once from the constructor. Enum values are written into the SQL as integer
        /// literals, so only ids, tenant, flags and times travel as parameters.
        /// </summary>
        private void BuildQueries()
        {
            // A task counts as finished once ResultStatus is set to anything other than
            // Continue.
            _qResultStatusFinal = $"td.ResultStatus IS NOT NULL AND td.ResultStatus <> {(int)TaskResultStatus.Continue}";

            _qGetById = $@"SELECT * FROM {AwaitersTableName} WHERE Id = @Id";

            _qInsert = $@"
INSERT INTO {AwaitersTableName}(TenantId, AwaiterType, AwaitedId, AwaitedReference, GroupId, [Status], ContinuationOptions, ContinuationTaskId, TaskArgumentDelegateType, TaskArgumentDelegateParams, TaskFlowId, CreationTime)
OUTPUT inserted.Id
VALUES (@TenantId, @AwaiterType, @AwaitedId, @AwaitedReference, @GroupId, @Status, @ContinuationOptions, @ContinuationTaskId, @TaskArgumentDelegateType, @TaskArgumentDelegateParams, @TaskFlowId, @CreationTime)";

            // Example: a Ready awaiter asked to become Canceled gets Canceled and CompletionTime
            // now; an awaiter already Completed matches no row and nothing is output.
            _qSetAwaiterStatus = $@"
UPDATE {AliasT}
SET
    [Status] = @AwaiterStatus,
    CompletionTime =
        CASE
            WHEN @AwaiterStatus = {(int)AwaiterStatus.Completed} OR @AwaiterStatus =  {(int)AwaiterStatus.Canceled} THEN @SystemNow
            ELSE CompletionTime
    END
OUTPUT INSERTED.*
FROM
    {AwaitersTableName} {AliasT}
WHERE {AliasT}.Id = @AwaiterId AND {AliasT}.[Status] IN ({(int)AwaiterStatus.Pending}, {(int)AwaiterStatus.Ready}) AND {AliasT}.[Status] <> @AwaiterStatus";

            // Pending ids for the awaited task are captured first, and the update re-checks
            // Pending so rows changed meanwhile are skipped. An awaiter matches when its options
            // contain every bit of the flag, or when it has NoContinuationOptions and the flag
            // does not. A matching row with a group but no continuation task becomes Completed,
            // another matching row with a continuation task or group becomes Ready, and every
            // other row becomes Canceled. Example: options A|B with flag A match; flag C does not,
            // giving Canceled. CompletionTime is set when there is no continuation task, or when
            // no bit is shared outside that special case.
            _qSetReadyOrFinalTemplate = $@"
DECLARE @Awaiters TABLE(Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY)
DECLARE @NoContinuationOptionsFlag INT
SET @NoContinuationOptionsFlag = {(int)ContinuationOptionsExtensions.NoContinuationOptions}

INSERT INTO @Awaiters(Id)
SELECT 
    {AliasT}.Id
FROM
    {AwaitersTableName} {AliasT}
WHERE {AliasT}.AwaitedId = @AwaitedId AND {AliasT}.[Status] = {(int)AwaiterStatus.Pending}{{0}}

UPDATE {AliasT}
SET
    [Status] =
        CASE
            WHEN {AliasT}.ContinuationTaskId IS NULL AND {AliasT}.GroupId IS NOT NULL
                AND (({AliasT}.ContinuationOptions = {(int)ContinuationOptionsExtensions.NoContinuationOptions} AND @ContinuationOptionsFlag <> @NoContinuationOptionsFlag) OR ({AliasT}.ContinuationOptions & @ContinuationOptionsFlag) = @ContinuationOptionsFlag)
                    THEN {(int)AwaiterStatus.Completed}
            WHEN ({AliasT}.ContinuationTaskId IS NOT NULL OR {AliasT}.GroupId IS NOT NULL)
                AND (({AliasT}.ContinuationOptions = {(int)ContinuationOptionsExtensions.NoContinuationOptions} AND @ContinuationOptionsFlag <> @NoContinuationOptionsFlag) OR ({AliasT}.ContinuationOptions & @ContinuationOptionsFlag) = @ContinuationOptionsFlag)
                    THEN {(int)AwaiterStatus.Ready}
            ELSE
                {(int)AwaiterStatus.Canceled}
        END,
    CompletionTime =
        CASE
            WHEN {AliasT}.ContinuationTaskId IS NULL OR (({AliasT}.ContinuationOptions <> {(int)ContinuationOptionsExtensions.NoContinuationOptions} OR @ContinuationOptionsFlag = @NoContinuationOptionsFlag) AND ({AliasT}.ContinuationOptions & @ContinuationOptionsFlag) = 0)
                THEN @SystemNow
            ELSE
                CompletionTime
        END
OUTPUT INSERTED.*
FROM
    {AwaitersTableName} {AliasT}
    JOIN @Awaiters el on {AliasT}.Id = el.Id
WHERE {AliasT}.[Status] = {(int)AwaiterStatus.Pending}";

            _qSetReadyOrFinalWithTenant = string.Format(_qSetReadyOrFinalTemplate, _strictTenancyFiltering ? " AND TenantId = @TenantId" : string.Empty);
            _qSetReadyOrFinalNullTenant = string.Format(_qSetReadyOrFinalTemplate, _strictTenancyFiltering ? " AND TenantId IS NULL" : string.Empty);

            // Finds the group's own row: the Pending WhenAll awaiter whose AwaitedId and GroupId
            // both equal the group id. If there is none, no result set comes back. Member statuses
            // exclude that row. A Pending member leaves the group untouched; otherwise a Canceled
            // member cancels it with a CompletionTime, and otherwise it becomes Ready, as it also
            // does with no members at all. DISTINCT keeps the Status primary key of the table
            // variable from being violated.
            _qSetGroupReadyOrFinalWhenAll = $@"
DECLARE @GroupAwaiterId UNIQUEIDENTIFIER, @NewStatus INT
DECLARE @AwaiterStatuses TABLE([Status] INT NOT NULL PRIMARY KEY)

SELECT @GroupAwaiterId = ga.Id
FROM
    {AwaitersTableName} ga WITH(READCOMMITTEDLOCK)
WHERE ga.AwaitedId = @GroupId AND ga.GroupId = @GroupId AND ga.AwaiterType = {(int)AwaiterType.WhenAll} AND ga.[Status] = {(int)AwaiterStatus.Pending}

IF (@GroupAwaiterId IS NULL)
    RETURN

INSERT INTO @AwaiterStatuses([Status])
SELECT DISTINCT aw.[Status]
FROM {AwaitersTableName} aw WITH(READCOMMITTEDLOCK)
WHERE aw.GroupId = @GroupId AND aw.GroupId <> aw.AwaitedId

SELECT @NewStatus =
    CASE
        WHEN EXISTS (SELECT 1 FROM @AwaiterStatuses other WHERE other.[Status] = {(int)AwaiterStatus.Pending}) THEN {(int)AwaiterStatus.Pending}
        WHEN EXISTS (SELECT 1 FROM @AwaiterStatuses other WHERE other.[Status] = {(int)AwaiterStatus.Canceled}) THEN {(int)AwaiterStatus.Canceled}
        ELSE {(int)AwaiterStatus.Ready}
    END

IF (@NewStatus <> {(int)AwaiterStatus.Pending})
    UPDATE ga
    SET [Status] = @NewStatus, CompletionTime = CASE WHEN @NewStatus = {(int)AwaiterStatus.Canceled} THEN @SystemNow ELSE CompletionTime END
    OUTPUT INSERTED.*
    FROM
        {AwaitersTableName} ga
    WHERE ga.Id = @GroupAwaiterId AND ga.[Status] = {(int)AwaiterStatus.Pending}";

            // Same shape as the WhenAll query with the opposite rule. A Ready or Completed member
            // makes the group Ready; otherwise a Pending member leaves it Pending. Only when all
            // members are Canceled, or there are none, is it Canceled and stamped. Example:
            // members {Canceled, Completed} give Ready.
            _qSetGroupReadyOrFinalWhenAny = $@"
DECLARE @GroupAwaiterId UNIQUEIDENTIFIER, @NewStatus INT
DECLARE @AwaiterStatuses TABLE([Status] INT NOT NULL PRIMARY KEY)

SELECT @GroupAwaiterId = ga.Id
FROM
    {AwaitersTableName} ga WITH(READCOMMITTEDLOCK)
WHERE ga.AwaitedId = @GroupId AND ga.GroupId = @GroupId AND ga.AwaiterType = {(int)AwaiterType.WhenAny} AND ga.[Status] = {(int)AwaiterStatus.Pending}

IF (@GroupAwaiterId IS NULL)
    RETURN

INSERT INTO @AwaiterStatuses([Status])
SELECT DISTINCT aw.[Status]
FROM {AwaitersTableName} aw WITH(READCOMMITTEDLOCK)
WHERE aw.GroupId = @GroupId AND aw.GroupId <> aw.AwaitedId

SELECT @NewStatus =
    CASE
        WHEN EXISTS (SELECT 1 FROM @AwaiterStatuses other WHERE other.[Status] = {(int)AwaiterStatus.Ready} OR other.[Status] = {(int)AwaiterStatus.Completed}) THEN {(int)AwaiterStatus.Ready}
        WHEN EXISTS (SELECT 1 FROM @AwaiterStatuses other WHERE other.[Status] = {(int)AwaiterStatus.Pending}) THEN {(int)AwaiterStatus.Pending}
        ELSE {(int)AwaiterStatus.Canceled}
    END

IF (@NewStatus <> {(int)AwaiterStatus.Pending})
    UPDATE ga
    SET [Status] = @NewStatus, CompletionTime = CASE WHEN @NewStatus = {(int)AwaiterStatus.Canceled} THEN @SystemNow ELSE CompletionTime END
    OUTPUT INSERTED.*
    FROM
        {AwaitersTableName} ga
    WHERE ga.Id = @GroupAwaiterId AND ga.[Status] = {(int)AwaiterStatus.Pending}";

            // Only a Ready awaiter moves to Completed; a @@ROWCOUNT of 0 ends the batch with no
            // result set. The awaiter stays Completed even when the continuation task is already
            // final, in which case the select returns no row. The LEFT JOIN keeps the row when
            // AwaitedId is null, leaving AwaitedResult and AwaitedResultStatus null.
            _qSetReadyAwaiterAsCompleted = $@"
UPDATE a
SET [Status] = {(int)AwaiterStatus.Completed}, CompletionTime = @SystemNow
FROM
    {AwaitersTableName} a
WHERE a.Id = @AwaiterId AND a.[Status] = {(int)AwaiterStatus.Ready}

IF (@@ROWCOUNT = 0)
    RETURN

SELECT td.Id, td.TenantId, td.TaskType, td.Name, td.Arguments, td.Options, td.IsCancellationRequested,
       a.Id AS AwaiterId, a.AwaiterType, a.TaskFlowId, a.TaskArgumentDelegateType, a.TaskArgumentDelegateParams,
       awtd.ResultValue AS AwaitedResult, awtd.ResultStatus AS AwaitedResultStatus
FROM
    {AwaitersTableName} a
    JOIN {TaskDataTableName} td ON a.ContinuationTaskId = td.Id
    LEFT JOIN {TaskDataTableName} awtd ON a.AwaitedId = awtd.Id
WHERE a.Id = @AwaiterId AND (td.ResultStatus IS NULL OR td.ResultStatus = {(int)TaskResultStatus.Continue})";

            // Reads the awaiter whose continuation is @TaskId; if several rows match, the
            // variables hold values from one of them. A reference awaiter always yields exactly
            // one row, because the join starts from a one-row derived table with the tenant test
            // in the ON clause. If no task has that reference yet, the td columns are null but
            // AwaiterId and AwaiterType are set. An id awaiter returns the awaited task, or with a
            // group every member's task, excluding the group row.
            _qGetTriggeringTasksTemplate = $@"
DECLARE @AwaiterId UNIQUEIDENTIFIER, @AwaiterType INT, @AwaitedId UNIQUEIDENTIFIER, @AwaitedReference NVARCHAR(256), @GroupId UNIQUEIDENTIFIER

SELECT
	@AwaiterId = aw.Id, @AwaiterType = aw.AwaiterType, @AwaitedId = aw.AwaitedId, @AwaitedReference = aw.AwaitedReference, @GroupId = aw.GroupId
FROM
	{AwaitersTableName} aw
WHERE ContinuationTaskId = @TaskId{{0}}

IF (@AwaiterId IS NULL)
    RETURN

IF (@AwaitedReference IS NOT NULL)
BEGIN
    SELECT
        td.*, @AwaiterId AS AwaiterId, @AwaiterType AS AwaiterType
    FROM
        (SELECT @AwaitedReference AS AwaitedReference) x
        LEFT JOIN {TaskDataTableName} td ON td.Reference = x.AwaitedReference{{1}}
END
ELSE BEGIN /* @AwaitedId IS NOT NULL */
    IF (@GroupId IS NULL)
    BEGIN
	    SELECT
		    td.*, @AwaiterId AS AwaiterId, @AwaiterType AS AwaiterType
	    FROM
		    {TaskDataTableName} td
	    WHERE td.Id = @AwaitedId{{2}}
    END
    ELSE BEGIN
	    SELECT
		    td.*, @AwaiterId AS AwaiterId, @AwaiterType AS AwaiterType
	    FROM
            {AwaitersTableName} aw
            JOIN {TaskDataTableName} td ON aw.AwaitedId = td.Id{{2}}
	    WHERE aw.GroupId = @GroupId AND aw.GroupId <> aw.AwaitedId
    END
END";

            // Placeholder {1}, the reference join, always filters by tenant; {0} on the awaiter
            // and {2} on the id lookups do so only under strict filtering.
            _qGetTriggeringTasksWithTenant = string.Format(
                _qGetTriggeringTasksTemplate,
                _strictTenancyFiltering ? " AND aw.TenantId = @TenantId" : string.Empty,
                " AND td.TenantId = @TenantId",
                _strictTenancyFiltering ? " AND td.TenantId = @TenantId" : string.Empty);
            _qGetTriggeringTasksNullTenant = string.Format(
                _qGetTriggeringTasksTemplate,
                _strictTenancyFiltering ? " AND aw.TenantId IS NULL" : string.Empty,
                " AND td.TenantId IS NULL",
                _strictTenancyFiltering ? " AND td.TenantId IS NULL" : string.Empty);

            // Finds the awaited task only if it already has a final result: by Reference for
            // External tasks, by id otherwise, where a non-GUID identifier makes the CAST raise a
            // conversion error. For External tasks it collects the Pending or Ready awaiters on
            // that reference. If the task has no flow and those awaiters share exactly one
            // TaskFlowId, the task adopts it. Awaiters without an AwaitedId then receive the
            // task's id. The final locking read returns the task row, or nothing when @Id stayed
            // null.
            _qCheckAwaitedCompletionTemplate = $@"
DECLARE @Id UNIQUEIDENTIFIER, @TaskFlowId UNIQUEIDENTIFIER

IF (@AwaitedType = {(int)TaskItemType.External})
    SELECT @Id = Id, @TaskFlowId = TaskFlowId FROM {TaskDataTableName} td WHERE td.Reference = @AwaitedIdentifier AND {_qResultStatusFinal}{{0}}
ELSE
    SELECT @Id = Id, @TaskFlowId = TaskFlowId FROM {TaskDataTableName} td WHERE td.Id = CAST(@AwaitedIdentifier AS UNIQUEIDENTIFIER) AND {_qResultStatusFinal}{{0}}

IF (@Id IS NULL)
    RETURN

IF (@AwaitedType = {(int)TaskItemType.External})
BEGIN
    DECLARE @Awaiters TABLE(Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY, TaskFlowId UNIQUEIDENTIFIER NOT NULL)

    INSERT INTO @Awaiters(Id, TaskFlowId)
    SELECT a.Id, a.TaskFlowId
    FROM
        {AwaitersTableName} a
    WHERE a.AwaitedReference = @AwaitedIdentifier AND a.[Status] IN ({(int)AwaiterStatus.Pending}, {(int)AwaiterStatus.Ready}){{1}} 

    IF EXISTS (SELECT 1 FROM @Awaiters)
    BEGIN
        IF (@TaskFlowId IS NULL AND (SELECT COUNT(DISTINCT TaskFlowId) FROM @Awaiters) = 1)
        BEGIN
            SELECT TOP 1 @TaskFlowId = TaskFlowId FROM @Awaiters

            UPDATE td
            SET
                TaskFlowId = @TaskFlowId
            FROM
                {TaskDataTableName} td
            WHERE td.Id = @Id AND td.TaskFlowId IS NULL
        END

        UPDATE a
        SET
            a.AwaitedId = @Id
        FROM
            {AwaitersTableName} a
            JOIN @Awaiters ta ON a.Id = ta.Id
        WHERE a.AwaitedId IS NULL
    END
END

SELECT td.*
FROM {TaskDataTableName} td WITH(READCOMMITTEDLOCK)
WHERE td.Id = @Id AND {_qResultStatusFinal}";

            // Both tenant placeholders apply here whatever _strictTenancyFiltering holds.
            _qCheckAwaitedCompletionWithTenant = string.Format(_qCheckAwaitedCompletionTemplate, $" AND td.TenantId = @TenantId", $" AND a.TenantId = @TenantId");
            _qCheckAwaitedCompletionNullTenant = string.Format(_qCheckAwaitedCompletionTemplate, $" AND td.TenantId IS NULL", $" AND a.TenantId IS NULL");

            // Lists the continuation tasks of Pending FlowInitializer awaiters in the flow whose
            // tasks are not final, using the same columns as the completion query above.
            _qGetPendingFlowInitializers = $@"
SELECT td.Id, td.TenantId, td.TaskType, td.Name, td.Arguments, td.Options, td.IsCancellationRequested,
       a.Id AS AwaiterId, a.AwaiterType, a.TaskFlowId, a.TaskArgumentDelegateType, a.TaskArgumentDelegateParams,
       awtd.ResultValue AS AwaitedResult, awtd.ResultStatus AS AwaitedResultStatus
FROM
    {AwaitersTableName} a
    JOIN {TaskDataTableName} td ON a.ContinuationTaskId = td.Id
    LEFT JOIN {TaskDataTableName} awtd ON a.AwaitedId = awtd.Id
WHERE a.TaskFlowId = @TaskFlowId AND a.AwaiterType = {(int)AwaiterType.FlowInitializer} AND a.[Status] = {(int)AwaiterStatus.Pending} AND (td.ResultStatus IS NULL OR td.ResultStatus = {(int)TaskResultStatus.Continue})";
        }
        #endregion
    }
}
