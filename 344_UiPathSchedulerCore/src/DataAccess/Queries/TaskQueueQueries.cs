/*
 * Builds parameterized T-SQL for a background task queue table and pairs each statement with its
 * parameter values as a SqlQuery. The constructor calls BuildQueries once, which turns
 * QueueConfig, DateTimeType and the table name into cached command texts; the public methods only
 * pick a text and add values. Most state changes match a row on its Status, ScheduledTime,
 * Priority, Id and, where set, AcquiredBy, so a row another worker has changed meanwhile matches
 * nothing and is left alone. List inputs go either through a table-valued parameter definition for
 * the item type or through a table variable declared in front of the command text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.DataAccess.Queries;

internal class TaskQueueQueries
{
    /// <summary>
    /// Read at call time by AddListParameter, not by BuildQueries, so a change after construction
    /// still affects later list queries. It sets the column size used for string keys in the
    /// declared table, and is only used when no table-valued definition exists for string.
    /// </summary>
    public int StringKeySize { get; set; } = 128;

    private const string SystemNow = "SystemNow";
    /// <summary>
    /// READPAST skips rows locked by other transactions instead of waiting for them. Together with
    /// the UPDLOCK added in the CTEs, this lets concurrent acquirers take disjoint rows without
    /// blocking each other.
    /// </summary>
    private const string QueryHints = "ROWLOCK, READPAST, READCOMMITTEDLOCK";

    //Backgrond task Info Fields
    private const string ServiceInstanceID = nameof(ServiceInstanceID);
    private const string Id = nameof(Id);
    private const string UniqueId = nameof(UniqueId);
    private const string TenantId = nameof(TenantId);
    private const string UserId = nameof(UserId);
    private const string CorrelationId = nameof(CorrelationId);
    private const string HandlerType = nameof(HandlerType);
    private const string DeduplicationScope = nameof(DeduplicationScope);
    private const string SqlAppLockResource = nameof(SqlAppLockResource);
    private const string Arguments = nameof(Arguments);
    private const string Priority = nameof(Priority);
    private const string RequiresTransaction = nameof(RequiresTransaction);
    private const string TimeoutSeconds = nameof(TimeoutSeconds);
    private const string MaxRetries = nameof(MaxRetries);
    private const string RetryCount = nameof(RetryCount);
    private const string CreationTime = nameof(CreationTime);
    private const string ScheduledTime = nameof(ScheduledTime);
    private const string AcquiredBy = nameof(AcquiredBy);
    private const string AcquiredTime = nameof(AcquiredTime);
    private const string LeaseTime = nameof(LeaseTime);
    private const string ScheduleId = nameof(ScheduleId);
    private const string TaskFlowId = nameof(TaskFlowId);
    private const string ContextProperties = nameof(ContextProperties);

    /// <summary>
    /// The Expected* parameters carry the values the caller last saw for the row. WHERE clauses
    /// compare them, so an update or delete applies only if the row is still unchanged. Status is
    /// declared below; C# constants resolve regardless of declaration order.
    /// </summary>
    private const string ExpectedStatus = "Expected" + Status;
    private const string ExpectedScheduledTime = "Expected" + ScheduledTime;
    private const string ExpectedPriority = "Expected" + Priority;
    private const string Status = nameof(IBackgroundTaskInfo.Status);

    // Additional Fields
    private const string AcquireLookAheadMilliseconds = nameof(AcquireLookAheadMilliseconds);
    private const string LeaseTimeMilliseconds = nameof(LeaseTimeMilliseconds);
    private const string RetryAfterSeconds = nameof(RetryAfterSeconds);
    private const string BatchSize = nameof(BatchSize);
    /// <summary>
    /// Name of the TVP or declared table variable that the acquire-with-exclusion templates LEFT
    /// JOIN against.
    /// </summary>
    private const string ExcludeTenantIDs = nameof(ExcludeTenantIDs);

    /// <summary>
    /// OUTPUT clause that projects the row after the change. It ends every acquire, release, status
    /// and lease statement that returns rows, so callers always read the same column shape.
    /// </summary>
    private string _outputInserted;
    private string _outputSuccess;

    /// <summary>
    /// Format template where {0} is the table variable name, {1} its key column, {2} the SQL type
    /// and {3} the VALUES list. AddListParameter fills it and prepends it to a query.
    /// </summary>
    private string _qDeclareTable;
    private string _qInsert;
    private string _qInsertDeduplicated;
    private string _qGetAcquired;
    private string _qDeleteById;
    private string _qDelete;
    private string _qUpdateScheduledTime;
    private string _qAcquire;
    private string _qAcquireWithExcludedTenants_int;
    private string _qAcquireWithExcludedTenants_long;
    private string _qAcquireWithExcludedTenants_guid;
    private string _qAcquireWithExcludedTenants_string;
    private string _qAcquireByIds;
    private string _qReleaseAcquired;
    private string _qReleaseAcquiredByIds;
    private string _qSetRunning;
    private string _qSetCompleted;
    private string _qLockAndTrySetCompleted;
    private string _qSetFaultedOrCanceled;
    private string _qSetRetry;
    private string _qReleaseRunning;
    private string _qExtendLeaseTime;
    private string _qAcquiredTimeoutRecover;
    private string _qRunningTimeoutRecoverable;
    private string _qGetTasksCountPerStatus;
    private string _qGetScheduled;

    /// <summary>
    /// Keyed by each definition's KeyType. It is null when no definitions are passed, and then
    /// every list falls back to a declared table variable. ToDictionary throws if two definitions
    /// share a KeyType.
    /// </summary>
    private readonly Dictionary<Type, ITvpSqlObject> _tvpDefinitions;
    /// <summary>
    /// Key column name for the declared-table path. It must equal the column that AddListParameter
    /// declares (it passes Id), because PrepareQueryForKey writes this name into templates that
    /// join on it.
    /// </summary>
    private const string DefaultValuesTableKey = nameof(Id);

    /// <summary>
    /// sp_getapplock with LockOwner 'Transaction' holds the lock until the enclosing transaction
    /// ends. It waits up to 10000 ms. A negative return code (timeout, deadlock, other failure)
    /// raises a severity 18 error, and RETURN stops the rest of the batch. Both the deduplicated
    /// insert and the lock-and-complete delete use it on the same resource name, so those two
    /// serialize.
    /// </summary>
    private readonly string AcquireExclusiveLock = @"
DECLARE @returnCode INT

EXEC @returnCode = sp_getapplock @Resource = @SqlAppLockResource, @LockOwner = 'Transaction', @LockMode = Exclusive, @LockTimeout = 10000

IF @returnCode < 0
BEGIN
    RAISERROR ('Unable to acquire exclusive Lock on %s with code %i', 18, 1, @SqlAppLockResource, @returnCode)
    RETURN
END";
    public IBackgroundTaskQueueConfig QueueConfig { get; }
    public ISqlObject QueueStoreObject { get; }
    public IDbTypeInfo DateTimeType { get; }

    public TaskQueueQueries(
        IBackgroundTaskQueueConfig queueConfig,
        ISqlObject queueStoreObject,
        IDbTypeInfo dateTimeType,
        ITvpSqlObject[] tvpDefinitions)
    {
        // All assignments must come before BuildQueries, because it reads QueueConfig,
        // DateTimeType, QueueStoreObject and _tvpDefinitions.
        QueueConfig = queueConfig;
        QueueStoreObject = queueStoreObject;
        DateTimeType = dateTimeType;
        _tvpDefinitions = tvpDefinitions != null ? tvpDefinitions.ToDictionary(v => v.KeyType) : null;

        // Every command text, including the key column chosen for list templates, is fixed here.
        // Later changes to config objects do not reach the cached SQL.
        BuildQueries();
    }

    // ---
    #region Insert Query

    public SqlQuery InsertQuery(IBackgroundTaskInfo task, bool deduplicate = false)
    {
        // The plain insert returns only the new Id. The deduplicated one returns Id and Arguments
        // of either the merged existing row or the new row. SqlAppLockResource is empty when not
        // deduplicating because _qInsert never references it.
        return new SqlQuery(deduplicate ? _qInsertDeduplicated : _qInsert)
            .AddParameter(UniqueId, task.UniqueId)
            .AddParameter(TenantId, task.TenantKey)
            .AddParameter(UserId, task.UserKey)
            .AddParameter(CorrelationId, task.CorrelationId)
            .AddParameter(HandlerType, task.HandlerType)
            .AddParameter(DeduplicationScope, task.DeduplicationScope)
            .AddParameter(SqlAppLockResource, deduplicate ? task.GetDeduplicationResourceName() : string.Empty)
            .AddParameter(Arguments, task.Arguments)
            .AddParameter(Priority, task.Priority)
            .AddParameter(Status, task.Status)
            .AddParameter(RequiresTransaction, task.RequiresTransaction)
            .AddParameter(TimeoutSeconds, task.TimeoutSeconds)
            .AddParameter(MaxRetries, task.MaxRetries)
            .AddParameter(RetryCount, task.RetryCount)
            .AddParameter(CreationTime, task.CreationTime, DateTimeType)
            .AddParameter(ScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(AcquiredBy, task.AcquiredBy)
            .AddParameter(AcquiredTime, task.AcquiredTime, DateTimeType)
            .AddParameter(LeaseTime, task.LeaseTime, DateTimeType)
            .AddParameter(ScheduleId, task.ScheduleId)
            .AddParameter(TaskFlowId, task.TaskFlowId)
            .AddParameter(ContextProperties, task.ContextProperties);
    }

    #endregion
    // ---
    #region Query acquired tasks

    public SqlQuery GetAcquiredQuery(Guid serviceInstanceId)
    {
        // Reads every row this instance still holds in Acquired status, with a shared lock and no
        // READPAST, so rows locked by others are waited for rather than skipped.
        return new SqlQuery(_qGetAcquired)
            .AddParameter(ServiceInstanceID, serviceInstanceId)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired);
    }

    #endregion
    // ---
    #region Delete Queries

    public SqlQuery DeleteByIdQuery(long taskId)
    {
        // Deletes a task only while it is Ready or Acquired. The SQL first reads the current
        // Status, ScheduledTime and Priority, then deletes on all four key values. If the row
        // changed in between, the read and delete are tried once more. The result is 1 when a row
        // was deleted, or 0 when none was or both attempts lost the race.
        return new SqlQuery(_qDeleteById)
            .AddParameter(Id, taskId)
            .AddParameter(nameof(BackgroundTaskStatus.Ready), BackgroundTaskStatus.Ready)
            .AddParameter(nameof(BackgroundTaskStatus.Acquired), BackgroundTaskStatus.Acquired);
    }

    public SqlQuery DeleteQuery(IBackgroundTaskInfo task)
    {
        // Deletes only if the row still has exactly the status, scheduled time and priority the
        // caller holds. A row changed by someone else is left in place.
        return new SqlQuery(_qDelete)
            .AddParameter(Status, task.Status)
            .AddParameter(ScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(Priority, task.Priority)
            .AddParameter(Id, task.Id);
    }

    #endregion

    public SqlQuery UpdateScheduledTimeQuery(long taskId, DateTime scheduledTimeUtc)
    {
        // Same read-then-match loop as DeleteByIdQuery, with two attempts, for rows in
        // WaitingForCorrelation or Ready. It returns 1 if ScheduledTime was updated, otherwise 0.
        return new SqlQuery(_qUpdateScheduledTime)
            .AddParameter(Id, taskId)
            .AddParameter(ScheduledTime, scheduledTimeUtc, DateTimeType)
            .AddParameter(nameof(BackgroundTaskStatus.WaitingForCorrelation), BackgroundTaskStatus.WaitingForCorrelation)
            .AddParameter(nameof(BackgroundTaskStatus.Ready), BackgroundTaskStatus.Ready);
    }

    #region Acquire Queries

    /// <summary>
    /// Claims up to batchSize Ready, unowned tasks due no later than now plus the look-ahead,
    /// oldest ScheduledTime first, then Priority, then Id. Claimed rows are marked Acquired with a
    /// lease of now plus AcquiredTimeout. For example, with a look-ahead of 2000 ms and now at
    /// 10:00:00, tasks scheduled up to 10:00:02 qualify.
    /// </summary>
    public SqlQuery AcquireForExecutionQuery(
        int batchSize,
        IList<KeyValue> excludeTenantIds = default,
        int maxExcludedCount = 1000)
    {
        // Picks one of the four prebuilt exclusion templates by key type. Any other type throws
        // NotSupportedException before a query is built.
        string GetAcquireExcludedQuery(Type itemType)
        {
            if (itemType == typeof(int))        return _qAcquireWithExcludedTenants_int;
            if (itemType == typeof(long))       return _qAcquireWithExcludedTenants_long;
            if (itemType == typeof(Guid))       return _qAcquireWithExcludedTenants_guid;
            if (itemType == typeof(string))     return _qAcquireWithExcludedTenants_string;

            throw new NotSupportedException($"Item type {itemType.Name} is not supported");
        }

        // A null list behaves like an empty one and selects the plain _qAcquire.
        if (excludeTenantIds == null)
            excludeTenantIds = Array.Empty<KeyValue>();

        var query = _qAcquire;

        if (excludeTenantIds.Count > 0)
        {
            // Only the first item's type chooses the template; the same type later sets the list
            // column type, so the list is treated as one type.
            query = GetAcquireExcludedQuery(excludeTenantIds[0].Type.GetUnderlyingType());
        }

        var result = new SqlQuery(query)
            .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(BatchSize, batchSize)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Ready)
            .AddParameter(Status, BackgroundTaskStatus.Acquired)
            .AddParameter(AcquireLookAheadMilliseconds, QueueConfig.AcquireLookAheadPeriod.TotalMilliseconds)
            .AddParameter(LeaseTimeMilliseconds, QueueConfig.AcquiredTimeout.TotalMilliseconds);

        // On the declared-table path, at most maxExcludedCount ids are kept. For example, 1500 ids
        // with the default 1000 exclude only the first 1000 tenants. A TVP definition for the type
        // removes the cap.
        if (excludeTenantIds.Count > 0)
        {
            return AddListParameter(result, ExcludeTenantIDs, excludeTenantIds[0].Type.GetUnderlyingType(), excludeTenantIds, maxExcludedCount);
        }

        return result;
    }

    /// <summary>
    /// Claims specific tasks by Id, with no due-time or look-ahead filter. It takes only rows that
    /// are Ready and unowned; ids in any other state are skipped without error, and only claimed
    /// rows are returned.
    /// </summary>
    public SqlQuery AcquireForExecutionQuery(Guid serviceInstanceId, IList<long> taskIds)
    {
        var query = new SqlQuery(_qAcquireByIds)
            .AddParameter(ServiceInstanceID, serviceInstanceId)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Ready)
            .AddParameter(Status, BackgroundTaskStatus.Acquired)
            .AddParameter(LeaseTimeMilliseconds, QueueConfig.AcquiredTimeout.TotalMilliseconds);

        // Ids are always treated as long, matching the long key column baked into _qAcquireByIds.
        return AddListParameter(query, "IDs", typeof(long), taskIds.ToEnumerable(id => (KeyValue)id));
    }

    #endregion
    // ---
    #region Re-acquired

    /// <summary>
    /// Release a task that is currently in Acquired state
    /// </summary>
    public SqlQuery ReleaseAcquiredForExecutionQuery(IBackgroundTaskInfo task, DateTime? scheduledTime = default)
    {
        // Returns an Acquired task owned by task.AcquiredBy to Ready. It clears ownership and the
        // lease and resets ActivationRequests to 0. A null scheduledTime keeps the row's current
        // ScheduledTime through ISNULL; ContextProperties is overwritten with the caller's value.
        return new SqlQuery(_qReleaseAcquired)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Status, BackgroundTaskStatus.Ready)
            .AddParameter(ScheduledTime, scheduledTime, DateTimeType)
            .AddParameter(ContextProperties, task.ContextProperties);
    }

    /// <summary>
    /// Release a batch of tasks that are currently in Acquired state
    /// </summary>
    public SqlQuery ReleaseAcquiredForExecutionQuery(Guid serviceInstanceId, IList<long> taskIds, DateTime? scheduledTime = default)
    {
        // Batch form for rows owned by serviceInstanceId. Unlike the single-task form it leaves
        // ContextProperties untouched, and it returns the number of released rows instead of the
        // rows.
        var query = new SqlQuery(_qReleaseAcquiredByIds)
            .AddParameter(ServiceInstanceID, serviceInstanceId)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
            .AddParameter(Status, BackgroundTaskStatus.Ready)
            .AddParameter(ScheduledTime, scheduledTime, DateTimeType);

        return AddListParameter(query, "IDs", typeof(long), taskIds.ToEnumerable(id => (KeyValue)id));
    }

    #endregion
    // ---
    #region Change Status Queries

    public SqlQuery SetRunningQuery(IBackgroundTaskInfo task)
    {
        // The lease covers the task's own timeout, or RunningTimeout when it has none, plus
        // RunningReleaseLeaseTimeout. For example, TimeoutSeconds 60 with a 30 s release margin
        // gives a LeaseTimeMilliseconds of 90000 from now.
        var timeout = (task.TimeoutSeconds != null ? TimeSpan.FromSeconds(task.TimeoutSeconds.Value) : QueueConfig.RunningTimeout)
                      + QueueConfig.RunningReleaseLeaseTimeout;

        return new SqlQuery(_qSetRunning)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(Status, BackgroundTaskStatus.Running)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Id, task.Id)
            .AddParameter(LeaseTimeMilliseconds, timeout.TotalMilliseconds);
    }

    public SqlQuery SetSuccessfulQuery(IBackgroundTaskInfo task, bool deduplicate = false)
    {
        // Success deletes the row and returns it through _outputSuccess. ExpectedStatus is
        // whatever status the caller holds, not a fixed one. The deduplicated path takes the app
        // lock and deletes only when ActivationRequests is 0. If a deduplicated insert merged into
        // the row while it ran, nothing is deleted and no row is returned.
        return new SqlQuery(deduplicate ? _qLockAndTrySetCompleted : _qSetCompleted)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, task.Status)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Status, BackgroundTaskStatus.Successful)
            .AddParameter(SqlAppLockResource, deduplicate ? task.GetDeduplicationResourceName() : string.Empty);
    }

    public SqlQuery SetFaultedOrCanceledQuery(IBackgroundTaskInfo task, BackgroundTaskStatus status)
    {
        // Keeps the row and sets EndTime and the given status. It clears LeaseTime but leaves
        // AcquiredBy, so ExtendLeaseTimeQuery can no longer match the row.
        return new SqlQuery(_qSetFaultedOrCanceled)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, task.Status)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Status, status)
            .AddParameter(ContextProperties, task.ContextProperties);
    }

    public SqlQuery SetRetryQuery(IBackgroundTaskInfo task, BackgroundTaskStatus status, double retryAfterSeconds)
    {
        // MaxRetries comes from the task, or from the config when the task has none; -1 means no
        // limit in the SQL. Once RetryCount reaches MaxRetries, no row matches and nothing is
        // returned.
        return new SqlQuery(_qSetRetry)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, task.Status)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Status, status)
            .AddParameter(RetryAfterSeconds, retryAfterSeconds)
            .AddParameter(MaxRetries, task.MaxRetries ?? QueueConfig.MaxRetries)
            .AddParameter(ContextProperties, task.ContextProperties);
    }

    /// <summary>
    /// Running task back to Ready for this owner. It clears ownership, lease and StartTime and
    /// resets ActivationRequests. A null scheduledTime keeps the current time.
    /// </summary>
    public SqlQuery ReleaseRunningQuery(IBackgroundTaskInfo task, DateTime? scheduledTime = default)
    {
        return new SqlQuery(_qReleaseRunning)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(Status, BackgroundTaskStatus.Ready)
            .AddParameter(ScheduledTime, scheduledTime, DateTimeType)
            .AddParameter(ContextProperties, task.ContextProperties);
    }

    #endregion
    // ---
    #region Lease Time extension

    public SqlQuery ExtendLeaseTimeQuery(IBackgroundTaskRuntimeInfo task, TimeSpan extensionTime)
    {
        // The new lease is now plus the extension plus RunningReleaseLeaseTimeout. For example, 60
        // s plus a 30 s margin gives now + 90 s. The SQL also requires a non-null LeaseTime.
        var timeout = extensionTime + QueueConfig.RunningReleaseLeaseTimeout;

        return new SqlQuery(_qExtendLeaseTime)
            .AddParameter(ServiceInstanceID, task.AcquiredBy)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(Id, task.Id)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
            .AddParameter(ExpectedScheduledTime, task.ScheduledTime, DateTimeType)
            .AddParameter(ExpectedPriority, task.Priority)
            .AddParameter(LeaseTimeMilliseconds, timeout.TotalMilliseconds);
    }

    #endregion
    // ---
    #region Timeout recovery

    public SqlQuery RecoverFromAcquiredTimeoutQuery(int batchSize)
    {
        // Returns Acquired rows of any owner whose lease has passed to Ready, up to batchSize,
        // oldest first. This lets tasks claimed by an instance that never started them be picked
        // up again.
        return new SqlQuery(_qAcquiredTimeoutRecover)
            .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(BatchSize, batchSize)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
            .AddParameter(Status, BackgroundTaskStatus.Ready);
    }

    public SqlQuery CheckRecoverableFromRunningTimeoutQuery(int batchSize)
    {
        // Selects Running rows of any owner whose lease has passed and pushes their LeaseTime to
        // now plus RecoveryInterval, leaving Status unchanged. The pushed lease keeps other
        // recovery passes from reselecting them until the interval ends. UtcNow is read twice, so
        // the two times can differ slightly.
        return new SqlQuery(_qRunningTimeoutRecoverable)
            .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
            .AddParameter(LeaseTime, SystemTime.UtcNow.Add(QueueConfig.RecoveryInterval), DateTimeType)
            .AddParameter(SystemNow, SystemTime.UtcNow, DateTimeType)
            .AddParameter(BatchSize, batchSize)
            .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running);
    }

    #endregion
    // ---
    #region Analytics queries

    public SqlQuery GetTaskCountByCorrelationIdQuery(Guid correlationId)
    {
        // Counts the tasks sharing a correlation id, grouped by status, using the correlation
        // index.
        return new SqlQuery(_qGetTasksCountPerStatus)
            .AddParameter(CorrelationId, correlationId);
    }

    public SqlQuery GetScheduledTasksQuery(Guid scheduleId)
    {
        // Returns tasks of one schedule in Ready, WaitingForCorrelation, Successful or Faulted.
        // Other statuses are left out.
        return new SqlQuery(_qGetScheduled)
            .AddParameter(ScheduleId, scheduleId);
    }

    #endregion

    // ---
    #region Private methods

    private void BuildQueries()
    {
        // The deduplication columns appear in the OUTPUT shape only when deduplication is enabled.
        // Callers reading results must expect two shapes.
        var deduplicationOutputBlockInserted = QueueConfig.DeduplicationEnabled
            ? "inserted.DeduplicationScope, inserted.ActivationRequests, "
            : string.Empty;

        var deduplicationOutputBlockDeleted = QueueConfig.DeduplicationEnabled
            ? "deleted.DeduplicationScope, deleted.ActivationRequests, "
            : string.Empty;

        _outputInserted =
$@"OUTPUT inserted.{Id}, inserted.{UniqueId}, inserted.{TenantId}, inserted.{UserId}, inserted.{CorrelationId}, inserted.{HandlerType}, inserted.{Arguments}, {deduplicationOutputBlockInserted}inserted.{Priority}, inserted.{Status}, inserted.{RequiresTransaction}, inserted.{TimeoutSeconds}, inserted.{MaxRetries}, inserted.{RetryCount}, inserted.{CreationTime}, inserted.{ScheduledTime}, inserted.{AcquiredBy}, inserted.{AcquiredTime}, inserted.{LeaseTime}, inserted.StartTime, inserted.EndTime, inserted.{ScheduleId}, inserted.{TaskFlowId}, inserted.{ContextProperties}";

        _outputSuccess =
$@"OUTPUT deleted.{Id}, deleted.{UniqueId}, deleted.{TenantId}, deleted.{UserId}, deleted.{CorrelationId}, deleted.{HandlerType}, deleted.{Arguments}, {deduplicationOutputBlockDeleted}deleted.{Priority}, @{Status} AS {Status}, deleted.{RequiresTransaction}, deleted.{TimeoutSeconds}, deleted.{MaxRetries}, deleted.{RetryCount}, deleted.{CreationTime}, deleted.{ScheduledTime}, NULL AS {AcquiredBy}, NULL AS {AcquiredTime}, NULL AS {LeaseTime}, deleted.StartTime, @Now AS EndTime, deleted.{ScheduleId}, deleted.{TaskFlowId}, deleted.{ContextProperties}";

        // Table variable with a primary key on its one column, so duplicate values in a list make
        // the INSERT fail.
        _qDeclareTable = @"
DECLARE @{0} TABLE({1} {2} NOT NULL PRIMARY KEY);
INSERT INTO @{0}({1}) VALUES {3};";


        // New rows start with ActivationRequests 0. DeduplicationScope is not written here, so
        // only the deduplicated insert sets it.
        _qInsert = $@"
INSERT INTO {GetQueueTableName()}({UniqueId}, {TenantId}, {UserId}, {CorrelationId}, {HandlerType}, {Arguments}, ActivationRequests, {Priority}, {Status}, {RequiresTransaction}, {TimeoutSeconds}, {MaxRetries}, {RetryCount}, {CreationTime}, {ScheduledTime}, {AcquiredBy}, {AcquiredTime}, {LeaseTime}, {ScheduleId}, {TaskFlowId}, {ContextProperties})
OUTPUT inserted.{Id}
VALUES (@{UniqueId}, @{TenantId}, @{UserId}, @{CorrelationId}, @{HandlerType}, @{Arguments}, 0, @{Priority}, @{Status}, @{RequiresTransaction}, @{TimeoutSeconds}, @{MaxRetries}, @{RetryCount}, @{CreationTime}, @{ScheduledTime}, @{AcquiredBy}, @{AcquiredTime}, @{LeaseTime}, @{ScheduleId}, @{TaskFlowId}, @{ContextProperties})";

        // Under the app lock, this looks for a row with the same HandlerType and
        // DeduplicationScope in Ready, WaitingForCorrelation, Successful or Faulted. If one exists
        // it increments ActivationRequests and replaces ContextProperties, matching on the
        // captured key. If that row changed meanwhile (0 rows updated), it searches again and
        // loops until an update succeeds or no candidate remains; only then does it insert a new
        // row.
        _qInsertDeduplicated = $@"
DECLARE @result TABLE({Id} BIGINT, {Arguments} NVARCHAR(MAX))
DECLARE @Ex{Status} INT
DECLARE @Ex{ScheduledTime} {DateTimeType}
DECLARE @Ex{Priority} INT
DECLARE @Ex{Id} BIGINT
DECLARE @UpdateExisting BIT

{AcquireExclusiveLock}

SELECT TOP 1 @Ex{Status} = [{Status}], @Ex{ScheduledTime} = [{ScheduledTime}], @Ex{Priority} = [{Priority}], @Ex{Id} = [{Id}]
FROM
    {GetQueueTableName()} WITH (INDEX(IX_{GetQueueTableName(false)}_{DeduplicationScope}_{HandlerType}))
WHERE [{HandlerType}] = @{HandlerType} AND [{DeduplicationScope}] = @{DeduplicationScope} AND [{Status}] IN ({BackgroundTaskStatus.Ready.ToInt()}, {BackgroundTaskStatus.WaitingForCorrelation.ToInt()}, {BackgroundTaskStatus.Successful.ToInt()}, {BackgroundTaskStatus.Faulted.ToInt()})

SELECT @UpdateExisting = CASE WHEN @Ex{Id} IS NOT NULL THEN 1 ELSE 0 END

WHILE (@UpdateExisting = 1)
BEGIN
    UPDATE qt
    SET
        ActivationRequests = ActivationRequests + 1,
        {ContextProperties} = @{ContextProperties}
    OUTPUT inserted.Id, inserted.Arguments INTO @result
    FROM 
        {GetQueueTableName()} qt
    WHERE @Ex{Status} = [{Status}] AND @Ex{ScheduledTime} = [{ScheduledTime}] AND @Ex{Priority} = [{Priority}] AND @Ex{Id} = [{Id}]
    
    IF (@@ROWCOUNT > 0)
    BEGIN
        BREAK
    END
    ELSE BEGIN
        SET @Ex{Id} = NULL
        SELECT TOP 1 @Ex{Status} = [{Status}], @Ex{ScheduledTime} = [{ScheduledTime}], @Ex{Priority} = [{Priority}], @Ex{Id} = [{Id}]
        FROM
            {GetQueueTableName()} WITH (INDEX(IX_{GetQueueTableName(false)}_{DeduplicationScope}_{HandlerType}))
        WHERE [{HandlerType}] = @{HandlerType} AND [{DeduplicationScope}] = @{DeduplicationScope} AND [{Status}] IN ({BackgroundTaskStatus.Ready.ToInt()}, {BackgroundTaskStatus.WaitingForCorrelation.ToInt()}, {BackgroundTaskStatus.Successful.ToInt()}, {BackgroundTaskStatus.Faulted.ToInt()})

        SELECT @UpdateExisting = CASE WHEN @Ex{Id} IS NOT NULL THEN 1 ELSE 0 END
    END
END

IF (@Ex{Id} IS NULL)
BEGIN
    INSERT INTO {GetQueueTableName()}({UniqueId}, {TenantId}, {UserId}, {CorrelationId}, {HandlerType}, {Arguments}, {DeduplicationScope}, ActivationRequests, {Priority}, {Status}, {RequiresTransaction}, {TimeoutSeconds}, {MaxRetries}, {RetryCount}, {CreationTime}, {ScheduledTime}, {AcquiredBy}, {AcquiredTime}, {LeaseTime}, {ScheduleId}, {TaskFlowId}, {ContextProperties})
    OUTPUT inserted.{Id}, inserted.{Arguments} INTO @result
    VALUES (@{UniqueId}, @{TenantId}, @{UserId}, @{CorrelationId}, @{HandlerType}, @{Arguments}, @{DeduplicationScope}, 0, @{Priority}, @{Status}, @{RequiresTransaction}, @{TimeoutSeconds}, @{MaxRetries}, @{RetryCount}, @{CreationTime}, @{ScheduledTime}, @{AcquiredBy}, @{AcquiredTime}, @{LeaseTime}, @{ScheduleId}, @{TaskFlowId}, @{ContextProperties})
END

SELECT {Id}, {Arguments} FROM @result";

        // Plain read with READCOMMITTEDLOCK; it changes nothing.
        _qGetAcquired = $@"
    SELECT
        _qt.*
    FROM {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK)
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} = @{ServiceInstanceID};";

        // @Ex* variables start NULL, so a missing or non-matching row ends the loop at once with
        // @Ret 0.
        _qDeleteById = $@"
DECLARE @Ex{Status} INT
DECLARE @Ex{ScheduledTime} {DateTimeType}
DECLARE @Ex{Priority} INT
DECLARE @Attempts INT
DECLARE @Ret INT

SET @Attempts = 2
SET @Ret = 0

WHILE (@Attempts > 0)
BEGIN
    SELECT TOP 1 @Ex{Status} = [{Status}], @Ex{ScheduledTime} = [{ScheduledTime}], @Ex{Priority} = [{Priority}]
    FROM
        {GetQueueTableName()} qt
    WHERE qt.{Id} = @{nameof(Id)} AND qt.{Status} IN (@{nameof(BackgroundTaskStatus.Ready)}, @{nameof(BackgroundTaskStatus.Acquired)})

    IF (@Ex{Status} IS NULL)
    BEGIN
        BREAK
    END

    DELETE qt
    FROM
        {GetQueueTableName()} qt
    WHERE qt.{Status} = @Ex{Status} AND qt.{ScheduledTime} = @Ex{ScheduledTime} AND qt.{Priority} = @Ex{Priority} AND qt.{Id} = @{nameof(Id)}

    IF (@@ROWCOUNT = 1)
    BEGIN
        SET @Ret = 1
        BREAK
    END

    SET @Attempts = @Attempts - 1
END

SELECT @Ret";


        // Single-statement delete with no retry; callers get no result set, only a rows-affected
        // count.
        _qDelete = $@"
DELETE qt
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{Status} AND qt.{ScheduledTime} = @{ScheduledTime} AND qt.{Priority} = @{Priority} AND qt.{Id} = @{Id}";


        // Both attempts reread the row, so a scheduled time changed by another writer between read
        // and update is picked up on the second pass.
        _qUpdateScheduledTime = $@"
DECLARE @Ex{Status} INT
DECLARE @Ex{ScheduledTime} {DateTimeType}
DECLARE @Ex{Priority} INT
DECLARE @Attempts INT
DECLARE @Ret INT

SET @Attempts = 2
SET @Ret = 0

WHILE (@Attempts > 0)
BEGIN
    SELECT TOP 1 @Ex{Status} = [{Status}], @Ex{ScheduledTime} = [{ScheduledTime}], @Ex{Priority} = [{Priority}]
    FROM
        {GetQueueTableName()} qt
    WHERE qt.{Id} = @{nameof(Id)} AND qt.{Status} IN (@{nameof(BackgroundTaskStatus.WaitingForCorrelation)}, @{nameof(BackgroundTaskStatus.Ready)})

    IF (@Ex{Status} IS NULL)
    BEGIN
        BREAK
    END

    UPDATE qt
        SET {ScheduledTime} = @{ScheduledTime}
    FROM {GetQueueTableName()} qt
    WHERE qt.{Status} = @Ex{Status} AND qt.{ScheduledTime} = @Ex{ScheduledTime} AND qt.{Priority} = @Ex{Priority} AND qt.{Id} = @{nameof(Id)}

    IF (@@ROWCOUNT = 1)
    BEGIN
        SET @Ret = 1
        BREAK
    END

    SET @Attempts = @Attempts - 1
END

SELECT @Ret";


        // Variables are computed once so every row in the batch gets the same AcquiredTime and
        // LeaseTime. The CTE lets UPDATE respect TOP with ORDER BY, so the earliest due rows are
        // claimed first.
        _qAcquire = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @ScheduleTimeMaxValue {DateTimeType} = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NULL AND _qt.{ScheduledTime} <= @ScheduleTimeMaxValue
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = @{ServiceInstanceID},
    {AcquiredTime} = @Now,
    {LeaseTime} = @LeaseTime
{_outputInserted};";

        // {{0}} survives interpolation as {0} and is filled later by PrepareQueryForKey with the
        // key column name. The LEFT JOIN with "_ex... IS NULL" keeps only tasks whose TenantId is
        // not in the list.
        var _qAcquire_excludedTenants_template = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @ScheduleTimeMaxValue {DateTimeType} = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    LEFT JOIN @{ExcludeTenantIDs} _ex ON _qt.{TenantId} = _ex.[{{0}}]
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NULL AND _qt.{ScheduledTime} <= @ScheduleTimeMaxValue AND _ex.[{{0}}] IS NULL
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = @{ServiceInstanceID},
    {AcquiredTime} = @Now,
    {LeaseTime} = @LeaseTime
{_outputInserted};";
        // One text per supported key type, each bound at construction to the TVP key column or to
        // DefaultValuesTableKey.
        _qAcquireWithExcludedTenants_int = PrepareQueryForKey(_qAcquire_excludedTenants_template, typeof(int));
        _qAcquireWithExcludedTenants_long = PrepareQueryForKey(_qAcquire_excludedTenants_template, typeof(long));
        _qAcquireWithExcludedTenants_guid = PrepareQueryForKey(_qAcquire_excludedTenants_template, typeof(Guid));
        _qAcquireWithExcludedTenants_string = PrepareQueryForKey(_qAcquire_excludedTenants_template, typeof(string));

        // Captures the full key of each matching row first, then updates by joining on that key,
        // so the UPDATE can seek on Status, ScheduledTime, Priority and Id. TOP 100000 caps one
        // call; the ORDER BY lets TOP be used in the CTE.
        _qAcquireByIds = PrepareQueryForKey($@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);
DECLARE @selection TABLE({Status} INT, {ScheduledTime} {DateTimeType}, {Priority} INT, {Id} BIGINT)

INSERT INTO @selection({Status}, {ScheduledTime}, {Priority}, {Id})
SELECT
    _qt.{Status}, _qt.{ScheduledTime}, _qt.{Priority}, _qt.{Id}
FROM @IDs _ids
JOIN {GetQueueTableName()} _qt ON _qt.{Id} = _ids.[{{0}}]
WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NULL

;WITH CTE AS (
    SELECT TOP 100000
        _qt.*
    FROM {GetQueueTableName()} _qt WITH (ROWLOCK, READCOMMITTEDLOCK, UPDLOCK)
    JOIN @selection s ON _qt.[{Status}] = @{ExpectedStatus} AND _qt.[{ScheduledTime}] = s.[{ScheduledTime}] AND _qt.[{Priority}] = s.[{Priority}] AND _qt.[{Id}] = s.[{Id}]
    WHERE _qt.{AcquiredBy} IS NULL
    ORDER BY _qt.{Status}, _qt.{ScheduledTime}, _qt.{Priority}, _qt.{Id}
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = @{ServiceInstanceID},
    {AcquiredTime} = @Now,
    {LeaseTime} = @LeaseTime
{_outputInserted};", typeof(long));


        // ISNULL keeps the existing ScheduledTime when the caller passes no new one.
        _qReleaseAcquired = $@"
UPDATE qt
SET
    {Status} = @{Status},
    {ScheduledTime} = ISNULL(@{ScheduledTime}, qt.{ScheduledTime}),
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    ActivationRequests = 0,
    {ContextProperties} = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID};";

        // Same two-step select and update as _qAcquireByIds, restricted to rows this owner holds.
        // The final SELECT returns the number of updated rows.
        _qReleaseAcquiredByIds = PrepareQueryForKey($@"
DECLARE @selection TABLE({Status} INT, {ScheduledTime} {DateTimeType}, {Priority} INT, {Id} BIGINT)

INSERT INTO @selection({Status}, {ScheduledTime}, {Priority}, {Id})
SELECT
    _qt.{Status}, _qt.{ScheduledTime}, _qt.{Priority}, _qt.{Id}
FROM @IDs _ids
JOIN {GetQueueTableName()} _qt ON _qt.{Id} = _ids.[{{0}}]
WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} = @{ServiceInstanceID}

;WITH CTE AS (
    SELECT TOP 100000
        qt.*
    FROM
        {GetQueueTableName()} qt  WITH ({QueryHints}, UPDLOCK)
        JOIN @selection s ON qt.[{Status}] = @ExpectedStatus AND qt.[{ScheduledTime}] = s.[{ScheduledTime}] AND qt.[{Priority}] = s.[{Priority}] AND qt.[{Id}] = s.[{Id}]
    WHERE qt.{AcquiredBy} = @{ServiceInstanceID}
    ORDER BY qt.{Status}, qt.{ScheduledTime}, qt.{Priority}, qt.{Id}
)
UPDATE CTE
SET
    {Status} = @{Status},
    {ScheduledTime} = ISNULL(@{ScheduledTime}, {ScheduledTime}),
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    ActivationRequests = 0;

SELECT @@ROWCOUNT;", typeof(long));


        // Sets StartTime and the lease in one statement, so a Running row always has a lease when
        // it leaves this query.
        _qSetRunning = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    StartTime = @Now,
    {Status} = @{Status},
    {LeaseTime} = @LeaseTime
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} ";

        // Deletes the finished row and returns it through _outputSuccess, which reads the @Now
        // declared above.
        _qSetCompleted = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

DELETE qt
{_outputSuccess}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID}";

        // The ActivationRequests = 0 condition is what lets a concurrent deduplicated insert keep
        // the row alive for another run.
        _qLockAndTrySetCompleted = $@"
DECLARE @Now {DateTimeType} = @{SystemNow}

{AcquireExclusiveLock}

DELETE qt
{_outputSuccess}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.ActivationRequests = 0";

        // Row stays in the table with EndTime set; AcquiredBy is kept.
        _qSetFaultedOrCanceled = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

UPDATE qt
SET
    EndTime = @Now,
    {Status} = @{Status},
    {LeaseTime} = NULL,
    {ContextProperties} = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID};";

        // The new ScheduledTime is based on the old ScheduledTime, not on now. For example,
        // 10:00:00 plus 30 s gives 10:00:30 even if the retry happens at 10:05. DATEADD truncates
        // fractional seconds, so 1.9 becomes 1.
        _qSetRetry = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

UPDATE qt
SET
    {Status} = @{Status},
    {RetryCount} = qt.{RetryCount} + 1,
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    {ScheduledTime} = DATEADD(SECOND, @{RetryAfterSeconds}, qt.{ScheduledTime}),
    StartTime = NULL,
    ActivationRequests = 0,
    {ContextProperties} = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND (@{MaxRetries} = -1 OR qt.{RetryCount} < @{MaxRetries});";

        // Also clears StartTime, which the acquired release does not touch.
        _qReleaseRunning = $@"
UPDATE qt
SET
    {Status} = @{Status},
    {ScheduledTime} = ISNULL(@{ScheduledTime}, qt.{ScheduledTime}),
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    StartTime = NULL,
    ActivationRequests = 0,
    {ContextProperties} = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID};";

        // LeaseTime IS NOT NULL excludes rows whose lease was cleared by the faulted or canceled
        // update.
        _qExtendLeaseTime = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    {LeaseTime} = @LeaseTime
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{ScheduledTime} = @{ExpectedScheduledTime} AND qt.{Priority} = @{ExpectedPriority} AND qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{LeaseTime} IS NOT NULL";

        // The ServiceInstanceID parameter is not referenced; rows of every owner qualify.
        _qAcquiredTimeoutRecover = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NOT NULL AND _qt.{LeaseTime} < @Now
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    ActivationRequests = 0
{_outputInserted}";

        // @LeaseTime here is the caller's LeaseTime parameter, not a computed variable.
        _qRunningTimeoutRecoverable = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NOT NULL AND _qt.{LeaseTime} < @Now
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {LeaseTime} = @LeaseTime
{_outputInserted}";

        // Uses the index named after the table and CorrelationId; the index must exist or the hint
        // fails.
        _qGetTasksCountPerStatus = $@"
SELECT
    {SqlStmtBuilder.GetEnumCountsStmt<IBackgroundTaskInfo>("_qt", u => u.Status)}
FROM
    {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK, INDEX(IX_{GetQueueTableName(false)}_{CorrelationId}))
WHERE
    _qt.{CorrelationId} = @{CorrelationId};";

        // Reads keys through the ScheduleId index, then joins back on the full key to fetch whole
        // rows in key order.
        _qGetScheduled = $@"
    DECLARE @selection TABLE({Status} INT, {ScheduledTime} {DateTimeType}, {Priority} INT, {Id} BIGINT)

    INSERT INTO @selection({Status}, {ScheduledTime}, {Priority}, {Id})
    SELECT
        _qt.{Status}, _qt.{ScheduledTime}, _qt.{Priority}, _qt.{Id}
    FROM {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK, INDEX(IX_{GetQueueTableName(false)}_ScheduleId))
    WHERE _qt.{ScheduleId} = @{ScheduleId} AND _qt.{Status} IN ({BackgroundTaskStatus.Ready.ToInt()}, {BackgroundTaskStatus.WaitingForCorrelation.ToInt()}, {BackgroundTaskStatus.Successful.ToInt()}, {BackgroundTaskStatus.Faulted.ToInt()});

    SELECT
        qt.*
    FROM
        {GetQueueTableName()} qt WITH (READCOMMITTEDLOCK)
        JOIN @selection s ON qt.[{Status}] IN ({BackgroundTaskStatus.Ready.ToInt()}, {BackgroundTaskStatus.WaitingForCorrelation.ToInt()}, {BackgroundTaskStatus.Successful.ToInt()}, {BackgroundTaskStatus.Faulted.ToInt()}) AND qt.[{ScheduledTime}] = s.[{ScheduledTime}] AND qt.[{Priority}] = s.[{Priority}] AND qt.[{Id}] = s.[{Id}]
    ORDER BY qt.{Status}, qt.{ScheduledTime}, qt.{Priority}, qt.{Id}

";
    }

    /// <summary>
    /// The unqualified name is used only to compose index hint names such as
    /// IX_&lt;table&gt;_ScheduleId.
    /// </summary>
    private string GetQueueTableName(bool fullyQualifiedName = true)
    {
        return fullyQualifiedName ? QueueStoreObject.FullyQualifiedObjectName : QueueStoreObject.TableName;
    }

    private SqlQuery AddListParameter(SqlQuery query, string parameterName, Type itemType, IEnumerable<KeyValue> items, int? maxItemCountNonTvp = null)
    {
        if (items == null) items = Array.Empty<KeyValue>();

        ITvpSqlObject tvpSqlObj = null;
        if (_tvpDefinitions?.TryGetValue(itemType, out tvpSqlObj) == true)
        {
            return query.AddParameter(parameterName, items, tvpSqlObj.OnBuildParam);
        }

        if (maxItemCountNonTvp.HasValue && items.Count() > maxItemCountNonTvp.Value)
        {
            items = items.Take(maxItemCountNonTvp.Value).ToArray();
        }

        string valuesStmt = query.BuildInsertValuesAndAddParameters("p_{0}", items);
        // The declared column is named Id, matching DefaultValuesTableKey in templates built
        // without a TVP.
        string listDeclare = string.Format(_qDeclareTable, parameterName, Id, SqlDbTypeConverter.GetSqlDbTypeName(itemType, StringKeySize), valuesStmt);
        query.CommandText = new StringBuilder(listDeclare).AppendLine(query.CommandText).ToString();
        return query;
    }

    /// <summary>
    /// Fills the {0} key column placeholder with the TVP's KeyName when a definition exists for
    /// itemType, otherwise with Id. This must agree with the branch AddListParameter takes for the
    /// same type at call time.
    /// </summary>
    private string PrepareQueryForKey(string query, Type itemType)
    {
        ITvpSqlObject tvpSqlObj = null;
        if (_tvpDefinitions?.TryGetValue(itemType, out tvpSqlObj) == true)
        {
            return string.Format(query, tvpSqlObj.KeyName);
        }
        else
        {
            return string.Format(query, DefaultValuesTableKey);
        }
    }
    #endregion
}
