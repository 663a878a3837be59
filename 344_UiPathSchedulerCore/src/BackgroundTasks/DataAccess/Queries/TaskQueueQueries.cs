using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess.Queries
{
    /// <summary>
    /// Holds no connection and runs nothing; callers execute the returned SqlQuery objects. Apart
    /// from the settable properties, its state is fixed once the constructor has run.
    /// </summary>
    internal class TaskQueueQueries
    {
        private const string SystemNow = nameof(SystemNow);
        /// <summary>
        /// ROWLOCK and READPAST let concurrent acquirers skip rows another session has locked
        /// instead of waiting on them. The statements that claim rows add UPDLOCK so the rows they
        /// select stay locked until the UPDATE runs.
        /// </summary>
        private const string QueryHints = "ROWLOCK, READPAST, READCOMMITTEDLOCK";

        /// <summary>
        /// The constants below are used both as @-parameter names in the SQL and as the names
        /// passed to AddParameter, so a rename stays consistent on both sides.
        /// </summary>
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
        private const string ContextProperties = nameof(ContextProperties);
        private const string ExpectedStatus = nameof(ExpectedStatus);
        private const string ExpectedScheduledTime = nameof(ExpectedScheduledTime);
        private const string ExpectedPriority = nameof(ExpectedPriority);
        private const string Status = nameof(Status);
        private const string AcquireLookAheadMilliseconds = nameof(AcquireLookAheadMilliseconds);
        private const string LeaseTimeMilliseconds = nameof(LeaseTimeMilliseconds);
        private const string RetryAfterSeconds = nameof(RetryAfterSeconds);
        private const string BatchSize = nameof(BatchSize);
        private const string ExcludeTenantIDs = nameof(ExcludeTenantIDs);

        /// <summary>
        /// Column name of the declared table variable when no table-valued type is registered for a
        /// key type; PrepareQueryForKey and AddListParameter must agree on it.
        /// </summary>
        private const string DefaultValuesTableKey = "Id";

        /// <summary>
        /// All of these are filled once by BuildQueries during construction. Statements that depend
        /// on DeduplicationEnabled or DateTimeType keep the values seen at that moment.
        /// </summary>
        private string _outputInserted;
        private string _outputSuccess;
        private string _qDeclareTable;
        private string _qInsert;
        private string _qInsertDeduplicated;
        private string _qGetAcquired;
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
        private string _qSetFaulted;
        private string _qSetRetry;
        private string _qReleaseRunning;
        private string _qExtendLeaseTime;
        private string _qAcquiredTimeoutRecover;
        private string _qRunningTimeoutRecoverable;
        private string _qGetTasksCountPerStatus;
        private string _qGetScheduled;

        /// <summary>
        /// Maps a key CLR type to its table-valued parameter definition. It is null when the
        /// constructor receives no definitions, and then every list falls back to a declared table
        /// variable.
        /// </summary>
        private readonly Dictionary<Type, ITvpSqlObject> _tvpDefinitions;

        /// <summary>
        /// Shared snippet spliced into the deduplicated insert and the lock-and-complete
        /// statements. sp_getapplock with LockOwner 'Transaction' holds the lock until the
        /// enclosing transaction ends, so both statements must run inside one. It waits up to 10000
        /// ms; a negative return code raises a severity 18 error and stops the batch.
        /// </summary>
        private readonly string AcquireExclusiveLock = $@"
DECLARE @returnCode INT

EXEC @returnCode = sp_getapplock @Resource = @{SqlAppLockResource}, @LockOwner = 'Transaction', @LockMode = Exclusive, @LockTimeout = 10000

IF @returnCode < 0
BEGIN
    RAISERROR ('Unable to acquire exclusive Lock on %s with code %i', 18, 1, @{SqlAppLockResource}, @returnCode)
    RETURN
END";

        /// <summary>
        /// SQL size passed to SqlDbTypeConverter when a string key list has to go through a
        /// declared table variable. It is read at query-build time, so changing it affects later
        /// calls.
        /// </summary>
        public int StringKeySize { get; set; } = 128;

        /// <summary>
        /// Requires a non-null queueConfig and queueStoreObject, because BuildQueries reads both
        /// straight away.
        /// </summary>
        public TaskQueueQueries(IBackgroundTaskQueueConfig queueConfig, ISqlObject queueStoreObject, DbTypeInfo dateTimeType, ITvpSqlObject[] tvpDefinitions)
        {
            QueueConfig = queueConfig;
            QueueStoreObject = queueStoreObject;
            DateTimeType = dateTimeType;

            // ToDictionary throws if two definitions share a KeyType. A null array leaves the map
            // null.
            _tvpDefinitions = tvpDefinitions?.ToDictionary(v => v.KeyType);

            // Has to run after the three properties are set, because the SQL text embeds the table
            // names, the date-time type name and the deduplication flag.
            BuildQueries();
        }

        public IBackgroundTaskQueueConfig QueueConfig { get; }

        public ISqlObject QueueStoreObject { get; }

        /// <summary>
        /// The SQL text keeps the type name that was in place at construction. Assigning a new
        /// value later only changes the type of date parameters added afterwards.
        /// </summary>
        public DbTypeInfo DateTimeType { get; set; }

        /// <summary>
        /// Uses the deduplicated statement when deduplicate is true. Otherwise it uses the plain
        /// insert, which writes ActivationRequests 0, leaves DeduplicationScope unset and returns
        /// only the new Id.
        /// </summary>
        public SqlQuery GetInsertQuery(IBackgroundTaskInfo task, bool deduplicate = false)
        {
            // Without deduplication the lock resource is bound as an empty string only so the
            // parameter set stays the same; the plain insert never reads it.
            return new SqlQuery(deduplicate ? _qInsertDeduplicated : _qInsert)
                .AddParameter(name: UniqueId, value: task.UniqueId)
                .AddParameter(name: TenantId, value: task.TenantKey)
                .AddParameter(name: UserId, value: task.UserKey)
                .AddParameter(name: CorrelationId, value: task.CorrelationId)
                .AddParameter(name: HandlerType, value: task.HandlerType)
                .AddParameter(name: DeduplicationScope, value: task.DeduplicationScope)
                .AddParameter(name: SqlAppLockResource, value: deduplicate ? task.GetDeduplicationResourceName() : string.Empty)
                .AddParameter(name: Arguments, value: task.Arguments)
                .AddParameter(name: Priority, value: task.Priority)
                .AddParameter(name: Status, value: task.Status)
                .AddParameter(name: RequiresTransaction, value: task.RequiresTransaction)
                .AddParameter(name: TimeoutSeconds, value: task.TimeoutSeconds)
                .AddParameter(name: MaxRetries, value: task.MaxRetries)
                .AddParameter(name: RetryCount, value: task.RetryCount)
                .AddParameter(name: CreationTime, value: task.CreationTime, DateTimeType)
                .AddParameter(name: ScheduledTime, value: task.ScheduledTime, DateTimeType)
                .AddParameter(name: AcquiredBy, value: task.AcquiredBy)
                .AddParameter(name: AcquiredTime, value: task.AcquiredTime, DateTimeType)
                .AddParameter(name: LeaseTime, value: task.LeaseTime, DateTimeType)
                .AddParameter(name: ScheduleId, value: task.ScheduleId)
                .AddParameter(name: ContextProperties, value: task.ContextProperties);
        }

        /// <summary>
        /// Lists every row this service instance currently holds in Acquired state.
        /// READCOMMITTEDLOCK makes it read committed data under shared locks even where the
        /// database reads row versions by default.
        /// </summary>
        public SqlQuery GetAcquiredQuery(Guid serviceInstanceId)
            => new SqlQuery(_qGetAcquired)
            .AddParameter(name: ServiceInstanceID, value: serviceInstanceId)
            .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Acquired);

        /// <summary>
        /// The SQL returns 1 when the row was deleted. It returns 0 when the task is not Ready or
        /// Acquired, or when its row changed under both attempts.
        /// </summary>
        public SqlQuery GetDeleteQuery(long taskId) => new SqlQuery(_qDelete)
            .AddParameter(name: Id, taskId)
            .AddParameter(name: nameof(BackgroundTaskStatus.Ready), value: BackgroundTaskStatus.Ready)
            .AddParameter(name: nameof(BackgroundTaskStatus.Acquired), value: BackgroundTaskStatus.Acquired);

        /// <summary>
        /// Updates only the scheduled time, and only for tasks in WaitingForCorrelation or Ready.
        /// It returns 1 or 0 as the delete query does.
        /// </summary>
        public SqlQuery GetUpdateScheduledTimeQuery(long taskId, DateTime scheduledTimeUtc)
        {
            return new SqlQuery(_qUpdateScheduledTime)
                .AddParameter(name: Id, taskId)
                .AddParameter(name: ScheduledTime, scheduledTimeUtc, DateTimeType)
                .AddParameter(name: nameof(BackgroundTaskStatus.WaitingForCorrelation),
                    BackgroundTaskStatus.WaitingForCorrelation)
                .AddParameter(name: nameof(BackgroundTaskStatus.Ready), value: BackgroundTaskStatus.Ready);
        }

        /// <summary>
        /// Claims up to batchSize Ready, unowned tasks that are due within the look-ahead window
        /// and returns them through the OUTPUT clause. A non-empty excludeTenantIds switches to a
        /// query that skips those tenants.
        /// </summary>
        public SqlQuery GetAcquireQuery(int batchSize, IList<KeyValue> excludeTenantIds = null, int maxExcludedCount = 1000)
        {
            // Picks the prebuilt exclusion variant whose table key column matches the tenant key
            // type. Any type other than int, long, Guid or string throws NotSupportedException.
            string GetAcquireExcludedQuery(Type itemType)
            {
                if (itemType == typeof(int))
                {
                    return _qAcquireWithExcludedTenants_int;
                }
                else if (itemType == typeof(long))
                {
                    return _qAcquireWithExcludedTenants_long;
                }
                else if (itemType == typeof(Guid))
                {
                    return _qAcquireWithExcludedTenants_guid;
                }
                else if (itemType == typeof(string))
                {
                    return _qAcquireWithExcludedTenants_string;
                }
                else
                {
                    throw new NotSupportedException($"Item type {itemType.Name} is not supported");
                }
            }

            // With null or empty input, the plain acquire query is used and no list parameter is
            // added.
            excludeTenantIds ??= Array.Empty<KeyValue>();

            var q = _qAcquire;

            if (excludeTenantIds.Count > 0)
            {
                // The first entry's type decides the query variant and the table column type for
                // the whole list.
                q = GetAcquireExcludedQuery(excludeTenantIds[0].Type.GetUnderlyingType());
            }

            // Example: look-ahead 5 s and AcquiredTimeout 30 s at 10:00:00 claim rows scheduled up
            // to 10:00:05 and lease them until 10:00:30. The millisecond values go to DATEADD,
            // which drops any fractional part.
            var query = new SqlQuery(q)
                .AddParameter(name: ServiceInstanceID, value: QueueConfig.ServiceInstanceID)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: BatchSize, value: batchSize)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Ready)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Acquired)
                .AddParameter(name: AcquireLookAheadMilliseconds,
                    value: QueueConfig.AcquireLookAheadPeriod.TotalMilliseconds)
                .AddParameter(name: LeaseTimeMilliseconds, value: QueueConfig.AcquiredTimeout.TotalMilliseconds);

            if (excludeTenantIds.Count > 0)
            {
                // Without a table-valued type for the key type, only the first maxExcludedCount
                // tenants are excluded. With the default of 1000, a list of 1500 tenants excludes
                // the first 1000 and leaves the other 500 acquirable.
                return AddListParameter(
                    query: query,
                    parameterName: ExcludeTenantIDs,
                    itemType: excludeTenantIds[0].Type.GetUnderlyingType(),
                    items: excludeTenantIds,
                    maxItemCountNonTvp: maxExcludedCount);
            }

            return query;
        }

        /// <summary>
        /// Claims specific tasks by Id for the given instance. Ids that are not Ready and unowned
        /// are skipped, so the output can hold fewer rows than requested.
        /// </summary>
        public SqlQuery GetAcquireQuery(Guid serviceInstanceId, IList<long> taskIds)
        {
            var query = new SqlQuery(_qAcquireByIds)
                .AddParameter(name: ServiceInstanceID, value: serviceInstanceId)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Ready)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Acquired)
                .AddParameter(name: LeaseTimeMilliseconds, value: QueueConfig.AcquiredTimeout.TotalMilliseconds);

            // The name "IDs" has to match the @IDs table that _qAcquireByIds joins. No cap is
            // passed, so the whole list goes into the declared table when no table-valued type is
            // used.
            return AddListParameter(query: query, parameterName: "IDs", itemType: typeof(long),
                items: taskIds.ToEnumerable(func: id => (KeyValue)id));
        }

        /// <summary>
        /// Returns an Acquired task to Ready and clears its owner, lease and ActivationRequests. A
        /// null scheduledTime keeps the current scheduled time through ISNULL.
        /// </summary>
        public SqlQuery GetReleaseAcquiredQuery(IBackgroundTaskInfo task, DateTime? scheduledTime = null)
        {
            // The owner comes from task.AcquiredBy, not from the config. A task snapshot held by
            // another instance therefore matches only rows that instance still owns.
            return new SqlQuery(_qReleaseAcquired)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Acquired)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Ready)
                .AddParameter(name: ScheduledTime, value: scheduledTime, DateTimeType);
        }

        public SqlQuery GetReleaseAcquiredQuery(Guid serviceInstanceId, IList<long> taskIds, DateTime? scheduledTime = null)
        {
            var query = new SqlQuery(_qReleaseAcquiredByIds)
                .AddParameter(name: ServiceInstanceID, value: serviceInstanceId)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Acquired)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Ready)
                .AddParameter(name: ScheduledTime, value: scheduledTime, DateTimeType);

            return AddListParameter(query: query, parameterName: "IDs", itemType: typeof(long),
                items: taskIds.ToEnumerable(func: id => (KeyValue)id));
        }

        /// <summary>
        /// Moves an Acquired task to Running, stamps StartTime and sets a lease long enough to
        /// cover the task's run time.
        /// </summary>
        public SqlQuery GetSetRunningQuery(IBackgroundTaskInfo task)
        {
            // The task's own timeout wins over the config RunningTimeout, and the release margin
            // is added on top. For example, 300 s plus a 30 s margin gives a lease of 330000 ms
            // after @Now.
            var expectedLeaseTimeSpan = (task.TimeoutSeconds.HasValue
                    ? TimeSpan.FromSeconds(task.TimeoutSeconds.Value)
                    : QueueConfig.RunningTimeout) +
                QueueConfig.RunningReleaseLeaseTimeout;

            return new SqlQuery(_qSetRunning)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Running)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Acquired)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: LeaseTimeMilliseconds, value: expectedLeaseTimeSpan.TotalMilliseconds);
        }

        /// <summary>
        /// Completion deletes the row and reports it through _outputSuccess with Status set to
        /// Successful. ExpectedStatus is whatever status the task snapshot holds, so the caller's
        /// snapshot must match the row.
        /// </summary>
        public SqlQuery GetSetCompletedQuery(IBackgroundTaskInfo task, bool deduplicate = false)
        {
            // With deduplicate true, the delete happens only when no other request was folded into
            // this task since it was last released (ActivationRequests = 0). Otherwise no row is
            // deleted and the OUTPUT is empty.
            return new SqlQuery(deduplicate ? _qLockAndTrySetCompleted : _qSetCompleted)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: task.Status)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Successful)
                .AddParameter(name: SqlAppLockResource, value: deduplicate ? task.GetDeduplicationResourceName() : string.Empty);
        }

        /// <summary>
        /// Writes the caller-chosen terminal status, EndTime and context properties and clears the
        /// lease. AcquiredBy is kept, so the row stays tied to its last owner.
        /// </summary>
        public SqlQuery GetSetFaultedQuery(IBackgroundTaskInfo task, BackgroundTaskStatus status)
        {
            return new SqlQuery(_qSetFaulted)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: task.Status)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Status, value: status)
                .AddParameter(name: ContextProperties, value: task.ContextProperties);
        }

        /// <summary>
        /// Puts the task back under the caller-given status with a later scheduled time and an
        /// incremented RetryCount. This happens only while RetryCount is below the task's
        /// MaxRetries, or the config value when the task has none.
        /// </summary>
        public SqlQuery GetSetRetryQuery(IBackgroundTaskInfo task, BackgroundTaskStatus status, double retryAfterSeconds)
        {
            // Example: MaxRetries 3 with RetryCount 3 matches no row, so the OUTPUT is empty. With
            // RetryCount 1 and retryAfterSeconds 30, a task scheduled at 10:00:00 moves to
            // 10:00:30 with RetryCount 2. The delay counts from the old scheduled time, not from
            // now.
            return new SqlQuery(_qSetRetry)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: task.Status)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Status, value: status)
                .AddParameter(name: RetryAfterSeconds, value: retryAfterSeconds)
                .AddParameter(MaxRetries, task.MaxRetries ?? QueueConfig.MaxRetries)
                .AddParameter(name: ContextProperties, value: task.ContextProperties);
        }

        /// <summary>
        /// Returns a Running task to Ready with owner, lease and StartTime cleared and
        /// ActivationRequests reset. Updated context properties are kept, and a null scheduledTime
        /// keeps the existing time.
        /// </summary>
        public SqlQuery GetReleaseRunningQuery(IBackgroundTaskInfo task, DateTime? scheduledTime = null)
        {
            return new SqlQuery(_qReleaseRunning)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Running)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: Status, value: BackgroundTaskStatus.Ready)
                .AddParameter(name: ScheduledTime, value: scheduledTime, DateTimeType)
                .AddParameter(name: ContextProperties, value: task.ContextProperties);
        }

        /// <summary>
        /// Pushes a Running task's lease out to now plus extensionTime plus the release margin.
        /// </summary>
        public SqlQuery GetExtendLeaseTimeQuery(IBackgroundTaskRuntimeInfo task, TimeSpan extensionTime)
        {
            // Example: 60 s extension and 30 s margin give a new lease of 90000 ms after @Now.
            var expectedLeaseTimeSpan = extensionTime + QueueConfig.RunningReleaseLeaseTimeout;

            // The SQL also requires a non-null LeaseTime, so a task whose lease was cleared (for
            // example by the faulted update) is not extended.
            return new SqlQuery(_qExtendLeaseTime)
                .AddParameter(name: ServiceInstanceID, value: task.AcquiredBy)
                .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
                .AddParameter(name: Id, value: task.Id)
                .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Running)
                .AddParameter(name: ExpectedScheduledTime, value: task.ScheduledTime, dbType: DateTimeType)
                .AddParameter(name: ExpectedPriority, value: task.Priority)
                .AddParameter(name: LeaseTimeMilliseconds, value: expectedLeaseTimeSpan.TotalMilliseconds);
        }

        /// <summary>
        /// Recovers up to batchSize Acquired tasks whose lease has passed, from any instance,
        /// returning them to Ready with ownership cleared. The recovered rows come back through the
        /// OUTPUT clause.
        /// </summary>
        public SqlQuery GetAcquiredTimeoutSetPendingQuery(int batchSize)
            => new SqlQuery(_qAcquiredTimeoutRecover)
            .AddParameter(name: ServiceInstanceID, value: QueueConfig.ServiceInstanceID)
            .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
            .AddParameter(name: BatchSize, value: batchSize)
            .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Acquired)
            .AddParameter(name: Status, value: BackgroundTaskStatus.Ready);

        /// <summary>
        /// Finds up to batchSize Running tasks whose lease has passed and, without changing their
        /// status, moves the lease to now plus RecoveryInterval. While that new lease is in the
        /// future, the same rows are not picked up again.
        /// </summary>
        public SqlQuery GetRunningTimeoutRecoverableQuery(int batchSize)
            => new SqlQuery(_qRunningTimeoutRecoverable)
            .AddParameter(name: ServiceInstanceID, value: QueueConfig.ServiceInstanceID)
            .AddParameter(name: LeaseTime, value: SystemTime.UtcNow.Add(QueueConfig.RecoveryInterval), dbType: DateTimeType)
            .AddParameter(name: SystemNow, value: SystemTime.UtcNow, dbType: DateTimeType)
            .AddParameter(name: BatchSize, value: batchSize)
            .AddParameter(name: ExpectedStatus, value: BackgroundTaskStatus.Running);

        /// <summary>
        /// Counts the tasks of one correlation per status value, using the CorrelationId index.
        /// </summary>
        public SqlQuery GetTasksCountPerStatusQuery(Guid correlationId) => new SqlQuery(_qGetTasksCountPerStatus)
            .AddParameter(CorrelationId, correlationId);

        /// <summary>
        /// Returns the full rows of a schedule's tasks that are Waiting, Ready, Acquired or
        /// Running.
        /// </summary>
        public SqlQuery GetScheduledTasksQuery(Guid scheduleId)
            => new SqlQuery(_qGetScheduled)
            .AddParameter(ScheduleId, scheduleId);

        /// <summary>
        /// Builds every statement once. The OUTPUT column lists are built first, because the
        /// acquire, release, state-change and recovery statements embed them.
        /// </summary>
        private void BuildQueries()
        {
            // The deduplication columns appear in the OUTPUT lists only when deduplication is
            // enabled, so readers of the output must handle both column sets.
            var columnDeduplicationScope =
                QueueConfig.DeduplicationEnabled ? "inserted.DeduplicationScope, inserted.ActivationRequests, " : string.Empty;

            var columnDeduplicationSuccess =
                QueueConfig.DeduplicationEnabled ? "deleted.DeduplicationScope, deleted.ActivationRequests, " : string.Empty;

            // Column list returned by updates, showing each row after the change.
            _outputInserted = "OUTPUT " +
                              "inserted.Id, inserted.UniqueId, inserted.TenantId, inserted.UserId, " +
                              "inserted.CorrelationId, inserted.HandlerType, inserted.Arguments, " +
                              $"{columnDeduplicationScope}" +
                              "inserted.Priority, inserted.Status, inserted.RequiresTransaction, " +
                              "inserted.TimeoutSeconds, inserted.MaxRetries, inserted.RetryCount, " +
                              "inserted.CreationTime, inserted.ScheduledTime, inserted.AcquiredBy, " +
                              "inserted.AcquiredTime, inserted.LeaseTime, inserted.StartTime, " +
                              "inserted.EndTime, inserted.ScheduleId, inserted.ContextProperties";

            // Column list for completions, taken from the deleted row. Status is the @Status
            // parameter, the ownership and lease columns are NULL and EndTime is @Now, so any
            // statement using it must declare @Now first.
            _outputSuccess = $"OUTPUT " +
                "deleted.Id, deleted.UniqueId, deleted.TenantId, deleted.UserId, " +
                "deleted.CorrelationId, deleted.HandlerType, deleted.Arguments, " +
                $"{columnDeduplicationSuccess}" +
                $"deleted.Priority, @{Status} AS Status, deleted.RequiresTransaction, " +
                "deleted.TimeoutSeconds, deleted.MaxRetries, deleted.RetryCount, " +
                "deleted.CreationTime, deleted.ScheduledTime, NULL AS AcquiredBy, " +
                "NULL AS AcquiredTime, NULL AS LeaseTime, deleted.StartTime, " +
                "@Now AS EndTime, deleted.ScheduleId, deleted.ContextProperties";

            //auxiliar query string builders
            _qDeclareTable = @"
DECLARE @{0} TABLE({1} {2} NOT NULL PRIMARY KEY);
INSERT INTO @{0}({1}) VALUES {3};";

            //query strings
            _qInsert = $@"
INSERT INTO {GetQueueTableName()}(UniqueId, TenantId, UserId, CorrelationId, HandlerType, Arguments, ActivationRequests, Priority, Status, RequiresTransaction, TimeoutSeconds, MaxRetries, RetryCount, CreationTime, ScheduledTime, AcquiredBy, AcquiredTime, LeaseTime, ScheduleId, ContextProperties)
OUTPUT inserted.Id
VALUES (@{UniqueId}, @{TenantId}, @{UserId}, @{CorrelationId}, @{HandlerType}, @{Arguments}, 0, @{Priority}, @{Status}, @{RequiresTransaction}, @{TimeoutSeconds}, @{MaxRetries}, @{RetryCount}, @{CreationTime}, @{ScheduledTime}, @{AcquiredBy}, @{AcquiredTime}, @{LeaseTime}, @{ScheduleId}, @{ContextProperties})";

            // Under the lock, an active task (Waiting, Ready, Acquired or Running) with the same
            // handler type and deduplication scope absorbs the request. Its ActivationRequests is
            // incremented and its ContextProperties replaced, and only when no such task exists is
            // a new row inserted. The result is the Id and Arguments of whichever row was kept.
            _qInsertDeduplicated = $@"
DECLARE @result TABLE(Id BIGINT, Arguments NVARCHAR(MAX))
DECLARE @ExStatus INT
DECLARE @ExScheduledTime {DateTimeType}
DECLARE @ExPriority INT
DECLARE @ExId BIGINT
DECLARE @UpdateExisting BIT

{AcquireExclusiveLock}

SELECT TOP 1 @ExStatus = [Status], @ExScheduledTime = [ScheduledTime], @ExPriority = [Priority], @ExId = [Id]
FROM
    {GetQueueTableName()} WITH (INDEX(IX_{GetQueueTableName(fullyQualifiedName: false)}_DeduplicationScope_HandlerType))
WHERE [HandlerType] = @{HandlerType} AND [DeduplicationScope] = @{DeduplicationScope} AND [Status] IN ({(int)BackgroundTaskStatus.Waiting}, {(int)BackgroundTaskStatus.Ready}, {(int)BackgroundTaskStatus.Acquired}, {(int)BackgroundTaskStatus.Running})

SELECT @UpdateExisting = CASE WHEN @ExId IS NOT NULL THEN 1 ELSE 0 END

WHILE (@UpdateExisting = 1)
BEGIN
    UPDATE qt
    SET
        ActivationRequests = ActivationRequests + 1,
        ContextProperties = @{ContextProperties}
    OUTPUT inserted.Id, inserted.Arguments INTO @result
    FROM 
        {GetQueueTableName()} qt
    WHERE @ExStatus = [Status] AND @ExScheduledTime = [ScheduledTime] AND @ExPriority = [Priority] AND @ExId = [Id]
    
    IF (@@ROWCOUNT > 0)
    BEGIN
        BREAK
    END
    ELSE BEGIN
        SET @ExId = NULL
        SELECT TOP 1 @ExStatus = [Status], @ExScheduledTime = [ScheduledTime], @ExPriority = [Priority], @ExId = [Id]
        FROM
            {GetQueueTableName()} WITH (INDEX(IX_{GetQueueTableName(fullyQualifiedName: false)}_DeduplicationScope_HandlerType))
        WHERE [HandlerType] = @{HandlerType} AND [DeduplicationScope] = @{DeduplicationScope} AND [Status] IN ({(int)BackgroundTaskStatus.Waiting}, {(int)BackgroundTaskStatus.Ready}, {(int)BackgroundTaskStatus.Acquired}, {(int)BackgroundTaskStatus.Running})

        SELECT @UpdateExisting = CASE WHEN @ExId IS NOT NULL THEN 1 ELSE 0 END
    END
END

IF (@ExId IS NULL)
BEGIN
    INSERT INTO {GetQueueTableName()}(UniqueId, TenantId, UserId, CorrelationId, HandlerType, Arguments, DeduplicationScope, ActivationRequests, Priority, Status, RequiresTransaction, TimeoutSeconds, MaxRetries, RetryCount, CreationTime, ScheduledTime, AcquiredBy, AcquiredTime, LeaseTime, ScheduleId, ContextProperties)
    OUTPUT inserted.Id, inserted.Arguments INTO @result
    VALUES (@{UniqueId}, @{TenantId}, @{UserId}, @{CorrelationId}, @{HandlerType}, @{Arguments}, @{DeduplicationScope}, 0, @{Priority}, @{Status}, @{RequiresTransaction}, @{TimeoutSeconds}, @{MaxRetries}, @{RetryCount}, @{CreationTime}, @{ScheduledTime}, @{AcquiredBy}, @{AcquiredTime}, @{LeaseTime}, @{ScheduleId}, @{ContextProperties})
END

SELECT Id, Arguments FROM @result";

            // Returns all columns so the caller gets full task rows for this instance's acquired
            // work.
            _qGetAcquired = $@"
    SELECT
        _qt.*
    FROM {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK)
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy = @{ServiceInstanceID};";

            // Reads the row's current status, scheduled time and priority, then deletes only a row
            // that still has all of them. If the row changed in between, it retries once; after
            // two misses it returns 0.
            _qDelete = $@"
DECLARE @ExStatus INT
DECLARE @ExScheduledTime {DateTimeType}
DECLARE @ExPriority INT
DECLARE @Attempts INT
DECLARE @Ret INT

SET @Attempts = 2
SET @Ret = 0

WHILE (@Attempts > 0)
BEGIN
    SELECT TOP 1 @ExStatus = [Status], @ExScheduledTime = [ScheduledTime], @ExPriority = [Priority]
    FROM
        {GetQueueTableName()} qt
    WHERE qt.Id = @{Id} AND qt.Status IN (@{nameof(BackgroundTaskStatus.Ready)}, @{nameof(BackgroundTaskStatus.Acquired)})

    IF (@ExStatus IS NULL)
    BEGIN
        BREAK
    END

    DELETE qt
    FROM
        {GetQueueTableName()} qt
    WHERE qt.Status = @ExStatus AND qt.ScheduledTime = @ExScheduledTime AND qt.Priority = @ExPriority AND qt.Id = @{Id}

    IF (@@ROWCOUNT = 1)
    BEGIN
        SET @Ret = 1
        BREAK
    END

    SET @Attempts = @Attempts - 1
END

SELECT @Ret";

            // Same two-attempt read-then-match pattern as the delete, applied to ScheduledTime.
            _qUpdateScheduledTime = $@"
DECLARE @ExStatus INT
DECLARE @ExScheduledTime {DateTimeType}
DECLARE @ExPriority INT
DECLARE @Attempts INT
DECLARE @Ret INT

SET @Attempts = 2
SET @Ret = 0

WHILE (@Attempts > 0)
BEGIN
    SELECT TOP 1 @ExStatus = [Status], @ExScheduledTime = [ScheduledTime], @ExPriority = [Priority]
    FROM
        {GetQueueTableName()} qt
    WHERE qt.Id = @{Id} AND qt.Status IN (@{nameof(BackgroundTaskStatus.WaitingForCorrelation)}, @{nameof(BackgroundTaskStatus.Ready)})

    IF (@ExStatus IS NULL)
    BEGIN
        BREAK
    END

    UPDATE qt
        SET ScheduledTime = @{ScheduledTime}
    FROM {GetQueueTableName()} qt
    WHERE qt.Status = @ExStatus AND qt.ScheduledTime = @ExScheduledTime AND qt.Priority = @ExPriority AND qt.Id = @{Id}

    IF (@@ROWCOUNT = 1)
    BEGIN
        SET @Ret = 1
        BREAK
    END

    SET @Attempts = @Attempts - 1
END

SELECT @Ret";

            // Claims the oldest due rows first: ordering is by ScheduledTime, then Priority (lower
            // value first), then Id. READPAST skips rows locked by another acquirer, so two
            // instances running this at once get disjoint batches.
            _qAcquire = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @ScheduleTimeMaxValue {DateTimeType} = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy IS NULL AND _qt.ScheduledTime <= @ScheduleTimeMaxValue
    ORDER BY _qt.ScheduledTime ASC, _qt.Priority ASC, _qt.Id ASC
)
UPDATE CTE
SET
    Status = @{Status},
    AcquiredBy = @{ServiceInstanceID},
    AcquiredTime = @Now,
    LeaseTime = @LeaseTime
{_outputInserted};";

            // The LEFT JOIN with an IS NULL filter keeps only tasks whose tenant is not in
            // @ExcludeTenantIDs. The doubled braces leave a {0} placeholder that
            // PrepareQueryForKey fills with the key column name.
            var qTemplate = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @ScheduleTimeMaxValue {DateTimeType} = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    LEFT JOIN @{ExcludeTenantIDs} _ex ON _qt.TenantId = _ex.[{{0}}]
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy IS NULL AND _qt.ScheduledTime <= @ScheduleTimeMaxValue AND _ex.[{{0}}] IS NULL
    ORDER BY _qt.ScheduledTime ASC, _qt.Priority ASC, _qt.Id ASC
)
UPDATE CTE
SET
    Status = @{Status},
    AcquiredBy = @{ServiceInstanceID},
    AcquiredTime = @Now,
    LeaseTime = @LeaseTime
{_outputInserted};";

            // One text per key type, because a registered table-valued type may name its key
            // column differently from the default "Id".
            _qAcquireWithExcludedTenants_int = PrepareQueryForKey(qTemplate, typeof(int));
            _qAcquireWithExcludedTenants_long = PrepareQueryForKey(qTemplate, typeof(long));
            _qAcquireWithExcludedTenants_guid = PrepareQueryForKey(qTemplate, typeof(Guid));
            _qAcquireWithExcludedTenants_string = PrepareQueryForKey(qTemplate, typeof(string));

            // Works in two steps: it first copies the key columns of the requested Ready, unowned
            // rows into @selection, then locks and updates the rows that still match those keys. A
            // row changed between the two steps is skipped, and at most 100000 rows are claimed
            // per call.
            _qAcquireByIds = PrepareQueryForKey($@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);
DECLARE @selection TABLE(Status INT, ScheduledTime {DateTimeType}, Priority INT, Id BIGINT)

INSERT INTO @selection(Status, ScheduledTime, Priority, Id)
SELECT
    _qt.Status, _qt.ScheduledTime, _qt.Priority, _qt.Id
FROM @IDs _ids
JOIN {GetQueueTableName()} _qt ON _qt.Id = _ids.[{{0}}]
WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy IS NULL

;WITH CTE AS (
    SELECT TOP 100000
        _qt.*
    FROM {GetQueueTableName()} _qt WITH (ROWLOCK, READCOMMITTEDLOCK, UPDLOCK)
    JOIN @selection s ON _qt.[Status] = @{ExpectedStatus} AND _qt.[ScheduledTime] = s.[ScheduledTime] AND _qt.[Priority] = s.[Priority] AND _qt.[Id] = s.[Id]
    WHERE _qt.AcquiredBy IS NULL
    ORDER BY _qt.Status, _qt.ScheduledTime, _qt.Priority, _qt.Id
)
UPDATE CTE
SET
    Status = @{Status},
    AcquiredBy = @{ServiceInstanceID},
    AcquiredTime = @Now,
    LeaseTime = @LeaseTime
{_outputInserted};", typeof(long));

            // Rows count as matched only if this instance still owns them in the expected state.
            // ActivationRequests is reset because the task will run again and cover any folded
            // requests.
            _qReleaseAcquired = $@"
UPDATE qt
SET
    Status = @{Status},
    ScheduledTime = ISNULL(@{ScheduledTime}, qt.ScheduledTime),
    AcquiredBy = NULL,
    AcquiredTime = NULL,
    LeaseTime = NULL,
    ActivationRequests = 0
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID};";

            // Uses the same two-step selection as the by-Id acquire, but only for rows this
            // instance owns. It ends with SELECT @@ROWCOUNT instead of an OUTPUT clause.
            _qReleaseAcquiredByIds = PrepareQueryForKey($@"
DECLARE @selection TABLE(Status INT, ScheduledTime {DateTimeType}, Priority INT, Id BIGINT)

INSERT INTO @selection(Status, ScheduledTime, Priority, Id)
SELECT
    _qt.Status, _qt.ScheduledTime, _qt.Priority, _qt.Id
FROM @IDs _ids
JOIN {GetQueueTableName()} _qt ON _qt.Id = _ids.[{{0}}]
WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy = @{ServiceInstanceID}

;WITH CTE AS (
    SELECT TOP 100000
        qt.*
    FROM
        {GetQueueTableName()} qt  WITH ({QueryHints}, UPDLOCK)
        JOIN @selection s ON qt.[Status] = @ExpectedStatus AND qt.[ScheduledTime] = s.[ScheduledTime] AND qt.[Priority] = s.[Priority] AND qt.[Id] = s.[Id]
    WHERE qt.AcquiredBy = @{ServiceInstanceID}
    ORDER BY qt.Status, qt.ScheduledTime, qt.Priority, qt.Id
)
UPDATE CTE
SET
    Status = @{Status},
    ScheduledTime = ISNULL(@{ScheduledTime}, ScheduledTime),
    AcquiredBy = NULL,
    AcquiredTime = NULL,
    LeaseTime = NULL,
    ActivationRequests = 0;

SELECT @@ROWCOUNT;", typeof(long));

            // The caller's LeaseTimeMilliseconds replaces the acquire lease with one sized to the
            // run time.
            _qSetRunning = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    StartTime = @Now,
    Status = @{Status},
    LeaseTime = @LeaseTime
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID} ";

            // The plain completion removes the row outright; no successful rows stay in the table.
            _qSetCompleted = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

DELETE qt
{_outputSuccess}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID}";

            // The lock resource is the same one the deduplicated insert takes for this task's
            // scope. An insert and this delete therefore run one after the other, and a request
            // folded in just before the delete blocks the delete through the ActivationRequests
            // check.
            _qLockAndTrySetCompleted = $@"
DECLARE @Now {DateTimeType} = @{SystemNow}

{AcquireExclusiveLock}

DELETE qt
{_outputSuccess}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID} AND qt.ActivationRequests = 0";

            // Keeps the row and its AcquiredBy and records EndTime.
            _qSetFaulted = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

UPDATE qt
SET
    EndTime = @Now,
    Status = @{Status},
    LeaseTime = NULL,
    ContextProperties = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID};";

            // Clears ownership and StartTime so the row becomes acquirable again once its new
            // scheduled time is within the look-ahead window.
            _qSetRetry = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

UPDATE qt
SET
    Status = @{Status},
    RetryCount = qt.RetryCount + 1,
    AcquiredBy = NULL,
    AcquiredTime = NULL,
    LeaseTime = NULL,
    ScheduledTime = DATEADD(SECOND, @{RetryAfterSeconds}, qt.ScheduledTime),
    StartTime = NULL,
    ActivationRequests = 0,
    ContextProperties = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID} AND qt.RetryCount < @{MaxRetries};";

            // Unlike the retry update, this leaves RetryCount untouched.
            _qReleaseRunning = $@"
UPDATE qt
SET
    Status = @{Status},
    ScheduledTime = ISNULL(@{ScheduledTime}, qt.ScheduledTime),
    AcquiredBy = NULL,
    AcquiredTime = NULL,
    LeaseTime = NULL,
    StartTime = NULL,
    ActivationRequests = 0,
    ContextProperties = @{ContextProperties}
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID};";

            // Only LeaseTime changes; status, schedule and owner must all still match.
            _qExtendLeaseTime = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};
DECLARE @LeaseTime {DateTimeType} = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    LeaseTime = @LeaseTime
{_outputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.Status = @{ExpectedStatus} AND qt.ScheduledTime = @{ExpectedScheduledTime} AND qt.Priority = @{ExpectedPriority} AND qt.Id = @{Id} AND qt.AcquiredBy = @{ServiceInstanceID} AND qt.LeaseTime IS NOT NULL";

            // The ServiceInstanceID parameter is bound but the filter has no owner condition, so
            // any instance can recover any expired Acquired row.
            _qAcquiredTimeoutRecover = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy IS NOT NULL AND _qt.LeaseTime < @Now
    ORDER BY _qt.ScheduledTime ASC, _qt.Priority ASC, _qt.Id ASC
)
UPDATE CTE
SET
    Status = @{Status},
    AcquiredBy = NULL,
    AcquiredTime = NULL,
    LeaseTime = NULL,
    ActivationRequests = 0
{_outputInserted}";

            // @LeaseTime here is the parameter the caller computes as now plus RecoveryInterval,
            // not a local variable.
            _qRunningTimeoutRecoverable = $@"
DECLARE @Now {DateTimeType} = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints}, UPDLOCK)
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy IS NOT NULL AND _qt.LeaseTime < @Now
    ORDER BY _qt.ScheduledTime ASC, _qt.Priority ASC, _qt.Id ASC
)
UPDATE CTE
SET
    LeaseTime = @LeaseTime
{_outputInserted}";

            // The select list comes from SqlStmtBuilder over the Status property. The
            // CorrelationId index hint uses the table's short name.
            _qGetTasksCountPerStatus = $@"
SELECT
    {SqlStmtBuilder.GetEnumCountsStmt<IBackgroundTaskInfo>("_qt", ula => ula.Status)}
FROM
    {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK, INDEX(IX_{GetQueueTableName(fullyQualifiedName: false)}_CorrelationId))
WHERE
    _qt.CorrelationId = @{CorrelationId};";

            // First gathers the key columns of active tasks through the ScheduleId index, then
            // reads the full rows joined on those keys. Both steps repeat the same status filter,
            // so rows that left the active statuses in between are dropped.
            _qGetScheduled = $@"
    DECLARE @selection TABLE(Status INT, ScheduledTime {DateTimeType}, Priority INT, Id BIGINT)

    INSERT INTO @selection(Status, ScheduledTime, Priority, Id)
    SELECT
        _qt.Status, _qt.ScheduledTime, _qt.Priority, _qt.Id
    FROM {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK, INDEX(IX_{GetQueueTableName(fullyQualifiedName: false)}_ScheduleId))
    WHERE _qt.ScheduleId = @{ScheduleId} AND _qt.Status IN ({(int)BackgroundTaskStatus.Waiting}, {(int)BackgroundTaskStatus.Ready}, {(int)BackgroundTaskStatus.Acquired}, {(int)BackgroundTaskStatus.Running});

    SELECT 
        qt.*
    FROM
        {GetQueueTableName()} qt 
        JOIN @selection s ON qt.[Status] IN ({(int)BackgroundTaskStatus.Waiting}, {(int)BackgroundTaskStatus.Ready}, {(int)BackgroundTaskStatus.Acquired}, {(int)BackgroundTaskStatus.Running}) AND qt.[ScheduledTime] = s.[ScheduledTime] AND qt.[Priority] = s.[Priority] AND qt.[Id] = s.[Id]
    ORDER BY qt.Status, qt.ScheduledTime, qt.Priority, qt.Id

";
        }

        /// <summary>
        /// The short name builds index names such as IX_&lt;table&gt;_CorrelationId for hints; the
        /// fully qualified name is used in FROM and INSERT clauses.
        /// </summary>
        private string GetQueueTableName(bool fullyQualifiedName = true)
        {
            if (!fullyQualifiedName)
            {
                return QueueStoreObject.TableName;
            }

            return QueueStoreObject.FullyQualifiedObjectName;
        }

        private SqlQuery AddListParameter(SqlQuery query, string parameterName, Type itemType,
            IEnumerable<KeyValue> items, int? maxItemCountNonTvp = null)
        {
            // A null list becomes empty, so the declared table path emits a declaration with an
            // empty VALUES list.
            items ??= Array.Empty<KeyValue>();

            // When a table-valued type exists for the key type, the whole list is bound as one
            // parameter formatted by the definition, and maxItemCountNonTvp does not apply.
            if (_tvpDefinitions?.TryGetValue(key: itemType, out var tvp) ?? false)
            {
                return query.AddParameter(name: parameterName, value: items,
                    customParamFormatter: tvp.OnBuildParam);
            }

            // The cap applies only on the declared-table path; the list is truncated to its first
            // maxItemCountNonTvp entries.
            if (maxItemCountNonTvp.HasValue && items.Count() > maxItemCountNonTvp.Value)
            {
                items = items.Take(maxItemCountNonTvp.Value).ToArray();
            }

            // Adds one scalar parameter per item, named from the "p_{0}" format, and returns the
            // VALUES list that refers to them.
            var valuesStmt =
                query.BuildInsertValuesAndAddParameters(format: "p_{0}", items);
            // Example: parameterName "IDs" with long keys yields "DECLARE @IDs TABLE(Id <type> NOT
            // NULL PRIMARY KEY); INSERT INTO @IDs(Id) VALUES ...". The type name comes from
            // SqlDbTypeConverter, with StringKeySize for strings. The PRIMARY KEY makes duplicate
            // items fail the insert.
            var dcl = string.Format(_qDeclareTable, parameterName, DefaultValuesTableKey,
                SqlDbTypeConverter.GetSqlDbTypeName(itemType, StringKeySize), valuesStmt);

            // The declaration goes in front of the existing text so the table variable exists
            // before the main statement reads it.
            var stmt = new StringBuilder(dcl).AppendLine(query.CommandText).ToString();
            query.CommandText = stmt;

            return query;
        }

        /// <summary>
        /// Replaces the {0} placeholder left by the doubled braces with the key column name: the
        /// table-valued type's KeyName when one is registered for itemType, otherwise "Id". Any
        /// other brace in the text would also be read by string.Format.
        /// </summary>
        private string PrepareQueryForKey(string query, Type itemType)
        {
            if (_tvpDefinitions?.TryGetValue(key: itemType, out var tvp) ?? false)
            {
                return string.Format(query, tvp.KeyName);
            }

            return string.Format(query, DefaultValuesTableKey);
        }
    }
}
