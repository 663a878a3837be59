/*
 * Stores a SQL Server-backed queue of background tasks and moves each task row through its states:
 * Ready, Acquired, Running, then deleted on success, or Faulted/Timeout, or back to Ready for a
 * retry. All SQL text is built once in the constructor through BuildQueries, and each public
 * method pairs one of those strings with parameters from a Get...Query helper. Most writes run
 * through ExecuteInTransaction. Nearly every update matches on the expected status and the owning
 * service instance, so a call made with stale task data affects zero rows and reports false
 * instead of overwriting another node's work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.DataAccess;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess
{
    /// <summary>
    /// Sql database-backed tasks queue service.
    /// </summary>
    public class SqlBackgroundTasksQueueStore<T> : IBackgroundTasksQueueStore
        where T : class, IBackgroundTaskInfo, new()
    {
        /// <summary>
        /// The current time reaches every query as this parameter, taken from SystemTime.UtcNow on
        /// the calling node, so lease and schedule comparisons use the application clock rather
        /// than the database clock.
        /// </summary>
        private const string SystemNow = nameof(SystemNow);

        // Note the locking hint READCOMMITTEDLOCK which is implicit in READCOMMITTED isolation level.
        // This hint is required in order to use the READPAST hint when using statement isolation level READ COMMITTED SNAPSHOT.
        // https://docs.microsoft.com/en-us/sql/t-sql/queries/hints-transact-sql-table
        private const string QueryHints = "ROWLOCK, READPAST, READCOMMITTEDLOCK";

        // Locking hint READCOMMITTEDLOCK makes sense for the query:
        // - GetAcquired
        // - GetTasksCountPerStatus
        // which need to retrieve the results in committed state if running under READ COMMITTED SNAPSHOT isolation level.

        // Query parameter names.
        private const string ServiceInstanceID = nameof(ServiceInstanceID);
        /// <summary>
        /// Most of these strings appear in the SQL text both as column names and as parameter
        /// names, so renaming one changes both the column referenced and the parameter bound.
        /// </summary>
        private const string Id = nameof(Id);
        private const string UniqueId = nameof(UniqueId);
        private const string TenantId = nameof(TenantId);
        private const string UserId = nameof(UserId);
        private const string CorrelationId = nameof(CorrelationId);
        private const string HandlerType = nameof(HandlerType);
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
        private const string ExpectedStatus = nameof(ExpectedStatus);
        private const string Status = nameof(Status);
        private const string AcquireLookAheadMilliseconds = nameof(AcquireLookAheadMilliseconds);
        private const string LeaseTimeMilliseconds = nameof(LeaseTimeMilliseconds);
        private const string RetryOffsetSeconds = nameof(RetryOffsetSeconds);
        private const string RetryBase = nameof(RetryBase);
        private const string BatchSize = nameof(BatchSize);

        // SQL query snippet returning currently inserted/updated rows.
        private const string OutputInserted = "OUTPUT inserted.Id, inserted.UniqueId, inserted.TenantId, " +
            "inserted.UserId, inserted.CorrelationId, inserted.HandlerType, inserted.Arguments, " +
            "inserted.Priority, inserted.Status, inserted.RequiresTransaction, inserted.TimeoutSeconds, " +
            "inserted.MaxRetries, inserted.RetryCount, inserted.CreationTime, inserted.ScheduledTime, " +
            "inserted.AcquiredBy, inserted.AcquiredTime, inserted.LeaseTime, inserted.StartTime, inserted.EndTime";

        // SQL query snippet returning previously deleted rows.
        private const string OutputDeleted = "OUTPUT deleted.Id, deleted.UniqueId, deleted.TenantId, " +
            "deleted.UserId, deleted.CorrelationId, deleted.HandlerType, deleted.Arguments, " +
            "deleted.Priority, deleted.Status, deleted.RequiresTransaction, deleted.TimeoutSeconds, " +
            "deleted.MaxRetries, deleted.RetryCount, deleted.CreationTime, deleted.ScheduledTime, " +
            "deleted.AcquiredBy, deleted.AcquiredTime, deleted.LeaseTime, deleted.StartTime, deleted.EndTime";

        /// <summary>
        /// Every query in the class runs through this executor; the unit-of-work factory decides
        /// which of those calls share a transaction.
        /// </summary>
        private readonly ISqlQueryExecutor _queryExecutor;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        // Instance queries (may contain schema name which is instance-dependent).
        private string _qInsert;
        /// <summary>
        /// These are assigned only in BuildQueries. The two strings with {{0}}/{{1}} placeholders
        /// are templates: their VALUES lists are filled in per call with string.Format.
        /// </summary>
        private string _qGetAcquired;
        private string _qDelete;
        private string _qAcquire;
        private string _qAcquireWithExcludedTenants;
        private string _qReleaseAcquired;
        private string _qSetRunning;
        private string _qSetCompleted;
        private string _qSetFaulted;
        private string _qSetRetry;
        private string _qReleaseRunning;
        private string _qExtendLeaseTime;
        private string _qAcquiredTimeoutRecover;
        private string _qRunningTimeoutSetFailed;
        private string _qRunningTimeoutRecover;
        private string _qGetTasksCountPerStatus;

        /// <summary>
        /// Passed when working out the SQL column type for string tenant keys in the
        /// excluded-tenants table. It is read each time GetAcquireQuery runs, so a change after
        /// construction still takes effect.
        /// </summary>
        public int StringKeySize { get; set; } = 128;

        // Initialization must be done entirely during constructor.
        public SqlBackgroundTasksQueueStore(
            IBackgroundTasksQueueConfig queueConfig,
            ISqlObject queueStoreObject,
            ISqlQueryExecutor queryExecutor,
            IUnitOfWorkFactory unitOfWorkFactory)
        {
            QueueConfig = queueConfig;
            QueueStoreObject = queueStoreObject;
            _queryExecutor = queryExecutor;
            _unitOfWorkFactory = unitOfWorkFactory;

            // The queries embed the table name read from QueueStoreObject, so BuildQueries must
            // run after that property is assigned.
            BuildQueries();
        }

        public IBackgroundTasksQueueConfig QueueConfig { get; }

        public ISqlObject QueueStoreObject { get; }

        public async Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
        {
            // The insert returns the new row's identity through OUTPUT inserted.Id as a scalar.
            // GetValueOrDefault turns an empty scalar into 0.
            return (await ExecuteInTransaction(() => _queryExecutor.ExecuteScalarAsync<long>(GetInsertQuery(task), ct))).GetValueOrDefault();
        }

        public async Task<IEnumerable<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default)
        {
            // Runs outside a unit of work. The READCOMMITTEDLOCK hint in the query makes it read
            // committed rows even under snapshot isolation. A null list passes through unsorted.
            var tasks = await _queryExecutor.LoadListAsync<T>(GetAcquiredQuery(serviceInstanceId), ct);
            tasks?.Sort(new BackgroundTaskInfoComparer());
            return tasks;
        }

        public async Task<bool> DeleteAsync(long taskId, CancellationToken ct = default)
        {
            // The delete only matches rows that are Ready or Acquired, so a Running or finished
            // task is left alone and the method returns false.
            var numRows = await ExecuteInTransaction(() => _queryExecutor.ExecuteNonQueryAsync(GetDeleteQuery(taskId), ct));
            return 0 < numRows;
        }

        public async Task<IEnumerable<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default)
        {
            // The acquire query claims rows with an UPDATE through a CTE using READPAST, so
            // concurrent nodes skip rows locked by each other instead of waiting. The rows are
            // sorted afterwards because SQL Server does not guarantee the order of OUTPUT rows.
            var tasks = await ExecuteInTransaction(() => _queryExecutor.LoadListAsync<T>(GetAcquireQuery(batchSize, excludeTenantKeys), ct));
            tasks?.Sort(new BackgroundTaskInfoComparer());
            return tasks;
        }

        public async Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, CancellationToken ct = default)
        {
            // Returning early is required, not just a shortcut: the release query needs at least
            // one VALUES row, and an empty list would produce invalid SQL.
            if (!taskIds.Any())
            {
                return 0;
            }

            var idList = taskIds.ToList();
            // The IDs are sorted in increasing order before performing the update to decrease the chance of deadlocking other nodes.
            idList.Sort();
            var qry = GetReleaseAcquiredQuery(serviceInstanceId, idList);
            // Unlike most writes here, this call is not wrapped in ExecuteInTransaction. The
            // scalar is the @@ROWCOUNT selected at the end of the query, which counts only rows
            // that were still Acquired by this instance.
            return (await _queryExecutor.ExecuteScalarAsync<int>(qry, ct)).GetValueOrDefault();
        }

        public Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, CancellationToken ct = default)
        {
            // Uses the configured ServiceInstanceID, so only tasks this node acquired can be
            // released.
            return ReleaseAcquiredForExecutionAsync(taskIds, QueueConfig.ServiceInstanceID, ct);
        }

        public Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
        {
            return ExecuteInTransaction(async () =>
            {
                // The update outputs the modified row. A null result means no row matched the id,
                // owner and Acquired status.
                var updatedTask = await _queryExecutor.LoadAsync<T>(GetSetRunningQuery(task), ct);
                if (updatedTask == null)
                {
                    return false;
                }

                // Copies the database values, such as StartTime, Status and the new LeaseTime,
                // into the caller's task object, so later calls use the current lease.
                task.Update(updatedTask);
                return true;
            });
        }

        public Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default)
        {
            return ExecuteInTransaction(async () =>
            {
                // On success the row is deleted, but only while it is still Running and owned by
                // task.AcquiredBy.
                var numRows = await _queryExecutor.ExecuteNonQueryAsync(GetSetCompletedQuery(task, BackgroundTaskStatus.Running), ct);
                return 0 < numRows;
            });
        }

        public Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, CancellationToken ct = default)
        {
            // The retry path returns the row to Ready with RetryCount + 1 and a later
            // ScheduledTime. If RetryCount has already reached the configured MaxRetries, no row
            // matches, the method returns false and the row stays unchanged.
            if (shouldRetry)
            {
                return ExecuteInTransaction(async () =>
                {
                    var numRows = await _queryExecutor.ExecuteNonQueryAsync(
                        GetSetRetryQuery(task, BackgroundTaskStatus.Running, BackgroundTaskStatus.Ready), ct);
                    return 0 < numRows;
                });
            }

            return ExecuteInTransaction(async () =>
            {
                // isTimeout chooses Timeout or Faulted as the final status. The query sets EndTime
                // and clears LeaseTime but keeps AcquiredBy.
                var numRows = await _queryExecutor.ExecuteNonQueryAsync(
                    GetSetFaultedQuery(task, BackgroundTaskStatus.Running, isTimeout ? BackgroundTaskStatus.Timeout : BackgroundTaskStatus.Faulted), ct);
                return 0 < numRows;
            });
        }

        public Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = default, CancellationToken ct = default)
        {
            return ExecuteInTransaction(async () =>
            {
                // A null scheduledTime keeps the row's existing ScheduledTime, through ISNULL in
                // the query. RetryCount is not incremented on this path.
                var numRows = await _queryExecutor.ExecuteNonQueryAsync(GetReleaseRunningQuery(task, scheduledTime), ct);
                return 0 < numRows;
            });
        }

        public Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskRuntimeInfo task, TimeSpan extensionTime, CancellationToken ct = default)
        {
            return ExecuteInTransaction(async () =>
            {
                // The new lease is counted from now, not from the old lease, and only a Running
                // row with a non-null LeaseTime is extended. A null result therefore also covers a
                // task that was already recovered or finished.
                var updatedTask = await _queryExecutor.LoadAsync<T>(GetExtendLeaseTimeQuery(task, extensionTime), ct);
                if (updatedTask == null)
                {
                    return false;
                }

                task.Update(updatedTask);
                return true;
            });
        }

        public async Task<IEnumerable<IBackgroundTaskInfo>> CheckRecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default)
        {
            // Reclaims Acquired rows whose lease has expired, whatever instance holds them. The
            // returned tasks come from OUTPUT deleted, so they carry the values from before the
            // update, still Acquired with the old owner, and they are not sorted.
            var tasks = await ExecuteInTransaction(() => _queryExecutor.LoadListAsync<T>(GetAcquiredTimeoutSetPendingQuery(batchSize), ct));
            return tasks;
        }

        public async Task<(IEnumerable<IBackgroundTaskInfo> failed, IEnumerable<IBackgroundTaskInfo> retried)> CheckRecoverFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default)
        {
            // The batch is split between the two recovery queries, with the extra slot going to
            // retries. For example, batchSize 5 gives 2 failed and 3 retried, and batchSize 1
            // gives 0 and 1. Each query runs in its own unit of work, so the first can commit even
            // if the second fails.
            int failedBatchSize = batchSize / 2, retryBatchSize = batchSize - failedBatchSize;
            var failedTasks = await ExecuteInTransaction(() => _queryExecutor.LoadListAsync<T>(GetRunningTimeoutSetFailedQuery(failedBatchSize), ct));
            var retryTasks = await ExecuteInTransaction(() => _queryExecutor.LoadListAsync<T>(GetRunningTimeoutSetRetriedQuery(retryBatchSize), ct));

            return (failedTasks, retryTasks);
        }

        public async Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default)
        {
            // The count query aggregates into a single row. SingleOrDefault yields null when no
            // row comes back and throws if more than one does.
            return (await _queryExecutor.LoadListAsync<BackgroundTaskCount>(GetTasksCountPerStatusQuery(correlationId), ct)).SingleOrDefault();
        }

        /// <summary>
        /// CompleteAsync is reached only when func finishes without throwing. If it throws, the
        /// unit of work is disposed without being completed. The TransactionOption.Required option
        /// is passed to the factory on every call.
        /// </summary>
        private async Task<TResult> ExecuteInTransaction<TResult>(Func<Task<TResult>> func)
        {
            using (var uow = _unitOfWorkFactory.Create(TransactionOption.Required))
            {
                var ret = await func.Invoke();
                await uow.CompleteAsync();
                return ret;
            }
        }

        private string GetQueueTableName()
        {
            // Can include a schema name, which is why the queries are built per instance rather
            // than as constants.
            return QueueStoreObject.FullyQualifiedObjectName;
        }

        private void BuildQueries()
        {
            // Only Id is returned, which is the scalar EnqueueAsync reads. StartTime and EndTime
            // are not inserted.
            _qInsert = $@"
INSERT INTO {GetQueueTableName()}(UniqueId, TenantId, UserId, CorrelationId, HandlerType, Arguments, Priority, Status, RequiresTransaction, TimeoutSeconds, MaxRetries, RetryCount, CreationTime, ScheduledTime, AcquiredBy, AcquiredTime, LeaseTime)
OUTPUT inserted.Id
VALUES (@{UniqueId}, @{TenantId}, @{UserId}, @{CorrelationId}, @{HandlerType}, @{Arguments}, @{Priority}, @{Status}, @{RequiresTransaction}, @{TimeoutSeconds}, @{MaxRetries}, @{RetryCount}, @{CreationTime}, @{ScheduledTime}, @{AcquiredBy}, @{AcquiredTime}, @{LeaseTime})";

            // Lists the tasks one instance holds in the status given by ExpectedStatus. Callers
            // pass Acquired, so Running tasks of that instance are not included.
            _qGetAcquired = $@"
    SELECT
        _qt.*
    FROM {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK)
    WHERE _qt.Status = @{ExpectedStatus} AND _qt.AcquiredBy = @{ServiceInstanceID};";

            // The two allowed statuses arrive as separate parameters named after the enum members.
            _qDelete = $@"
DELETE qt
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{Status} IN (@{nameof(BackgroundTaskStatus.Ready)}, @{nameof(BackgroundTaskStatus.Acquired)});";

            // The look-ahead lets a node claim tasks due shortly in the future. With a 2000 ms
            // look-ahead at 10:00:00, tasks scheduled up to 10:00:02 qualify. TOP with ORDER BY
            // picks the earliest ScheduledTime first, then Priority, then Id. The lease expires
            // LeaseTimeMilliseconds after @Now.
            _qAcquire = $@"
DECLARE @Now DATETIME = @{SystemNow};
DECLARE @ScheduleTimeMaxValue DATETIME = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @{LeaseTime} DATETIME = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints})
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NULL AND _qt.{ScheduledTime} <= @ScheduleTimeMaxValue
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = @{ServiceInstanceID},
    {AcquiredTime} = @Now,
    {LeaseTime} = @{LeaseTime}
{OutputInserted};";

            // The doubled braces survive interpolation as string.Format slots: {0} receives the
            // SQL type of the tenant keys and {1} the VALUES list. The LEFT JOIN with _ex.Id IS
            // NULL keeps only tasks whose tenant is not in the list. Because the table variable
            // has a primary key, a duplicated tenant key makes the INSERT fail.
            _qAcquireWithExcludedTenants = $@"
DECLARE @Now DATETIME = @{SystemNow};
DECLARE @ScheduleTimeMaxValue DATETIME = DATEADD(MILLISECOND, @{AcquireLookAheadMilliseconds}, @Now);
DECLARE @{LeaseTime} DATETIME = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);
DECLARE @ExcludeTenantIDs TABLE(Id {{0}} NOT NULL PRIMARY KEY);
INSERT INTO @ExcludeTenantIDs(Id) VALUES {{1}};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints})
    LEFT JOIN @ExcludeTenantIDs _ex ON _qt.{TenantId} = _ex.Id
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NULL AND _qt.{ScheduledTime} <= @ScheduleTimeMaxValue AND _ex.Id IS NULL
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = @{ServiceInstanceID},
    {AcquiredTime} = @Now,
    {LeaseTime} = @{LeaseTime}
{OutputInserted};";

            // {0} becomes the VALUES list of task ids. Rows still Acquired by the given instance
            // go back to Ready with their ownership cleared, and the final SELECT reports how many
            // rows changed.
            _qReleaseAcquired = $@"
DECLARE @IDs TABLE(Id BIGINT NOT NULL PRIMARY KEY);
INSERT INTO @IDs(Id) VALUES {{0}};

UPDATE qt
SET
    {Status} = @{Status},
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL
FROM
    {GetQueueTableName()} qt
    JOIN @IDs ids on qt.{Id} = ids.Id
WHERE qt.{Status} = @{ExpectedStatus} AND qt.{AcquiredBy} = @{ServiceInstanceID};

SELECT @@ROWCOUNT;";

            // The lease is recomputed from now when the task starts running, replacing the shorter
            // acquire lease.
            _qSetRunning = $@"
DECLARE @Now DATETIME = @{SystemNow};
DECLARE @{LeaseTime} DATETIME = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    {nameof(IBackgroundTaskRuntimeInfo.StartTime)} = @Now,
    {Status} = @{Status},
    {LeaseTime} = @{LeaseTime}
{OutputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus}";

            // A task that completes is removed entirely rather than kept with a finished status.
            _qSetCompleted = $@"
DELETE qt
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus};";

            _qSetFaulted = $@"
DECLARE @Now DATETIME = @{SystemNow};

UPDATE qt
SET
    {nameof(IBackgroundTaskRuntimeInfo.EndTime)} = @Now,
    {Status} = @{Status},
    {LeaseTime} = NULL
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus};";

            // SQL Server evaluates every SET expression against the values from before the update,
            // so POWER uses the old RetryCount. With RetryOffset 30 s and RetryBase 2, RetryCount
            // 0 pushes ScheduledTime back 30 s, and RetryCount 2 pushes it back 120 s. The delay
            // is added to the previous ScheduledTime, not to now.
            _qSetRetry = $@"
DECLARE @Now DATETIME = @{SystemNow};

UPDATE qt
SET
    {Status} = @{Status},
    {RetryCount} = qt.{RetryCount} + 1,
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    {ScheduledTime} = DATEADD(SECOND, @{RetryOffsetSeconds} * POWER(@{RetryBase}, qt.{RetryCount}), qt.{ScheduledTime}),
    {nameof(IBackgroundTaskRuntimeInfo.StartTime)} = NULL
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus} AND qt.{RetryCount} < @{MaxRetries};";

            // Clears ownership and StartTime so the row can be acquired again like a new Ready
            // task.
            _qReleaseRunning = $@"
DECLARE @Now DATETIME = @{SystemNow};

UPDATE qt
SET
    {Status} = @{Status},
    {ScheduledTime} = ISNULL(@{ScheduledTime}, qt.{ScheduledTime}),
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    {nameof(IBackgroundTaskRuntimeInfo.StartTime)} = NULL
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus};";

            // The LeaseTime IS NOT NULL condition keeps rows whose lease was cleared from being
            // extended.
            _qExtendLeaseTime = $@"
DECLARE @Now DATETIME = @{SystemNow};
DECLARE @{LeaseTime} DATETIME = DATEADD(MILLISECOND, @{LeaseTimeMilliseconds}, @Now);

UPDATE qt
SET
    {LeaseTime} = @{LeaseTime}
{OutputInserted}
FROM
    {GetQueueTableName()} qt
WHERE qt.{Id} = @{Id} AND qt.{AcquiredBy} = @{ServiceInstanceID} AND qt.{Status} = @{ExpectedStatus} AND qt.{LeaseTime} IS NOT NULL";

            // Matches on lease expiry alone, with no owner filter, so it also reclaims rows held
            // by other instances. The OUTPUT deleted clause returns the rows as they were before
            // the reset.
            _qAcquiredTimeoutRecover = $@"
DECLARE @Now DATETIME = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints})
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NOT NULL AND _qt.{LeaseTime} < @Now
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL
{OutputDeleted}";

            // Running tasks whose lease has expired and that have no retries left become Timeout,
            // with EndTime set. AcquiredBy is kept.
            _qRunningTimeoutSetFailed = $@"
DECLARE @Now DATETIME = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints})
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NOT NULL AND _qt.{LeaseTime} < @Now AND _qt.{RetryCount} >= @{MaxRetries}
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {nameof(IBackgroundTaskRuntimeInfo.EndTime)} = @Now,
    {Status} = @{Status},
    {LeaseTime} = NULL
{OutputDeleted};";

            // Mirrors the retry query for expired Running tasks that still have retries left: same
            // backoff, same ownership reset. The ScheduledTime and RetryCount on the right of SET
            // are the values from before the update.
            _qRunningTimeoutRecover = $@"
DECLARE @Now DATETIME = @{SystemNow};

WITH CTE AS (
    SELECT TOP (@{BatchSize})
        _qt.*
    FROM {GetQueueTableName()} _qt WITH ({QueryHints})
    WHERE _qt.{Status} = @{ExpectedStatus} AND _qt.{AcquiredBy} IS NOT NULL AND _qt.{LeaseTime} < @Now AND _qt.{RetryCount} < @{MaxRetries}
    ORDER BY _qt.{ScheduledTime} ASC, _qt.{Priority} ASC, _qt.{Id} ASC
)
UPDATE CTE
SET
    {Status} = @{Status},
    {RetryCount} = {RetryCount} + 1,
    {AcquiredBy} = NULL,
    {AcquiredTime} = NULL,
    {LeaseTime} = NULL,
    {ScheduledTime} = DATEADD(SECOND, @{RetryOffsetSeconds} * POWER(@{RetryBase}, {RetryCount}), {ScheduledTime}),
    {nameof(IBackgroundTaskRuntimeInfo.StartTime)} = NULL
{OutputDeleted};";

            // The select list comes from SqlStmtBuilder.GetEnumCountsStmt over the Status column,
            // and the single result row is loaded as a BackgroundTaskCount.
            _qGetTasksCountPerStatus =
$@"
SELECT
    {SqlStmtBuilder.GetEnumCountsStmt<IBackgroundTaskInfo>("_qt", a => a.Status)}
FROM
    {GetQueueTableName()} _qt WITH (READCOMMITTEDLOCK)
WHERE
    _qt.{CorrelationId} = @{CorrelationId};";
        }

        private SqlQuery GetInsertQuery(IBackgroundTaskInfo task)
        {
            // The task's TenantKey and UserKey fill the TenantId and UserId columns. Status and
            // the acquire fields are stored as given, so a caller can enqueue a row in any state.
            return new SqlQuery(_qInsert)
                .AddParameter(UniqueId, task.UniqueId)
                .AddParameter(TenantId, task.TenantKey)
                .AddParameter(UserId, task.UserKey)
                .AddParameter(CorrelationId, task.CorrelationId)
                .AddParameter(HandlerType, task.HandlerType)
                .AddParameter(Arguments, task.Arguments)
                .AddParameter(Priority, task.Priority)
                .AddParameter(Status, task.Status)
                .AddParameter(RequiresTransaction, task.RequiresTransaction)
                .AddParameter(TimeoutSeconds, task.TimeoutSeconds)
                .AddParameter(MaxRetries, task.MaxRetries)
                .AddParameter(RetryCount, task.RetryCount)
                .AddParameter(CreationTime, task.CreationTime)
                .AddParameter(ScheduledTime, task.ScheduledTime)
                .AddParameter(AcquiredBy, task.AcquiredBy)
                .AddParameter(AcquiredTime, task.AcquiredTime)
                .AddParameter(LeaseTime, task.LeaseTime);
        }

        private SqlQuery GetAcquiredQuery(Guid serviceInstanceId)
        {
            // Fixes the status to Acquired, so only acquired tasks of that instance are returned.
            return new SqlQuery(_qGetAcquired)
                .AddParameter(ServiceInstanceID, serviceInstanceId)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired);
        }

        private SqlQuery GetDeleteQuery(long taskId)
        {
            // These parameter names match the @Ready and @Acquired placeholders in the delete
            // query.
            return new SqlQuery(_qDelete)
                .AddParameter(Id, taskId)
                .AddParameter(nameof(BackgroundTaskStatus.Ready), BackgroundTaskStatus.Ready)
                .AddParameter(nameof(BackgroundTaskStatus.Acquired), BackgroundTaskStatus.Acquired);
        }

        private SqlQuery GetAcquireQuery(int batchSize, IList<KeyValue> excludeTenantIds = null)
        {
            // The lease given at acquire time is AcquiredTimeout. Rows whose lease expires before
            // SetRunningAsync moves them on become eligible for
            // CheckRecoverFromAcquiredTimeoutAsync.
            var qry = new SqlQuery(_qAcquire)
                .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(BatchSize, batchSize)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Ready)
                .AddParameter(Status, BackgroundTaskStatus.Acquired)
                .AddParameter(AcquireLookAheadMilliseconds, QueueConfig.AcquireLookAheadPeriod.TotalMilliseconds)
                .AddParameter(LeaseTimeMilliseconds, QueueConfig.AcquiredTimeout.TotalMilliseconds);

            // Without excluded tenants the plain acquire text is used and no table variable is
            // declared.
            if (excludeTenantIds.IsNullOrEmpty())
            {
                return qry;
            }

            // The returned VALUES clause, using parameter names from the t_{0} pattern, goes into
            // the {1} slot of the template.
            var valuesClause = qry.BuildInsertValuesAndAddParameters("t_{0}", excludeTenantIds);
            // The SQL type comes from the first key only, because the table variable has a single
            // Id column type.
            var typeName = SqlDbTypeConverter.GetSqlDbTypeName(excludeTenantIds[0].Type, StringKeySize);
            // Replaces the plain acquire text set above with the excluded-tenants variant, while
            // keeping the parameters already added.
            qry.CommandText = string.Format(_qAcquireWithExcludedTenants, typeName, valuesClause);

            return qry;
        }

        private SqlQuery GetReleaseAcquiredQuery(Guid serviceInstanceId, IList<long> taskIds)
        {
            // NOTE: taskIds must NOT be empty.

            var qry = new SqlQuery()
                .AddParameter(ServiceInstanceID, serviceInstanceId)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
                .AddParameter(Status, BackgroundTaskStatus.Ready);

            // The parameter names follow the Id_{0} pattern, and the clause fills the {0} slot of
            // the release template.
            var valuesClause = qry.BuildInsertValuesAndAddParameters("Id_{0}", taskIds);
            qry.CommandText = string.Format(_qReleaseAcquired, valuesClause);

            return qry;
        }

        private SqlQuery GetSetRunningQuery(IBackgroundTaskInfo task)
        {
            // The lease covers the task timeout plus RunningReleaseLeaseTimeout. For example,
            // TimeoutSeconds 60 with a 30 s release timeout gives a lease of 90 s from now. A null
            // TimeoutSeconds falls back to RunningTimeout. The owner is taken from
            // task.AcquiredBy, not from the config.
            var timeout = (task.TimeoutSeconds == null ? QueueConfig.RunningTimeout : TimeSpan.FromSeconds(task.TimeoutSeconds.Value)) + QueueConfig.RunningReleaseLeaseTimeout;
            return new SqlQuery(_qSetRunning)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
                .AddParameter(Status, BackgroundTaskStatus.Running)
                .AddParameter(Id, task.Id)
                .AddParameter(LeaseTimeMilliseconds, timeout.TotalMilliseconds);
        }

        private SqlQuery GetSetCompletedQuery(IBackgroundTaskInfo task, BackgroundTaskStatus expectedStatus)
        {
            // The expected status is a parameter here, although SetSuccessfulAsync always passes
            // Running.
            return new SqlQuery(_qSetCompleted)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(Id, task.Id)
                .AddParameter(ExpectedStatus, expectedStatus);
        }

        private SqlQuery GetSetFaultedQuery(IBackgroundTaskInfo task, BackgroundTaskStatus expectedStatus, BackgroundTaskStatus status)
        {
            // Matching on task.AcquiredBy means only the instance recorded on the in-memory task
            // can fault the row.
            return new SqlQuery(_qSetFaulted)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(Id, task.Id)
                .AddParameter(ExpectedStatus, expectedStatus)
                .AddParameter(Status, status);
        }

        private SqlQuery GetSetRetryQuery(IBackgroundTaskInfo task, BackgroundTaskStatus expectedStatus, BackgroundTaskStatus status)
        {
            // MaxRetries comes from QueueConfig, not from the task's own MaxRetries field.
            return new SqlQuery(_qSetRetry)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(Id, task.Id)
                .AddParameter(ExpectedStatus, expectedStatus)
                .AddParameter(Status, status)
                .AddParameter(RetryOffsetSeconds, QueueConfig.RetryOffset.TotalSeconds)
                .AddParameter(RetryBase, QueueConfig.RetryBase)
                .AddParameter(MaxRetries, QueueConfig.MaxRetries);
        }

        private SqlQuery GetReleaseRunningQuery(IBackgroundTaskInfo task, DateTime? scheduledTime = default)
        {
            // A null scheduledTime is bound as-is, so ISNULL in the query falls back to the stored
            // ScheduledTime.
            return new SqlQuery(_qReleaseRunning)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(Id, task.Id)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
                .AddParameter(Status, BackgroundTaskStatus.Ready)
                .AddParameter(ScheduledTime, scheduledTime);
        }

        private SqlQuery GetExtendLeaseTimeQuery(IBackgroundTaskRuntimeInfo task, TimeSpan extensionTime)
        {
            // For example, a 60 s extension with a 30 s release timeout puts LeaseTime 90 s after
            // now.
            var totalExtTime = extensionTime + QueueConfig.RunningReleaseLeaseTimeout;
            return new SqlQuery(_qExtendLeaseTime)
                .AddParameter(ServiceInstanceID, task.AcquiredBy)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(Id, task.Id)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
                .AddParameter(LeaseTimeMilliseconds, totalExtTime.TotalMilliseconds);
        }

        private SqlQuery GetAcquiredTimeoutSetPendingQuery(int batchSize)
        {
            // ServiceInstanceID is bound, but the recovery query does not filter on it.
            return new SqlQuery(_qAcquiredTimeoutRecover)
                .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(BatchSize, batchSize)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Acquired)
                .AddParameter(Status, BackgroundTaskStatus.Ready);
        }

        private SqlQuery GetRunningTimeoutSetFailedQuery(int batchSize)
        {
            // Timeout is the final status for rows that have used up MaxRetries.
            return new SqlQuery(_qRunningTimeoutSetFailed)
                .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(BatchSize, batchSize)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
                .AddParameter(Status, BackgroundTaskStatus.Timeout)
                .AddParameter(RetryOffsetSeconds, QueueConfig.RetryOffset.TotalSeconds)
                .AddParameter(RetryBase, QueueConfig.RetryBase)
                .AddParameter(MaxRetries, QueueConfig.MaxRetries);
        }

        private SqlQuery GetRunningTimeoutSetRetriedQuery(int batchSize)
        {
            // Rows go back to Ready with the same backoff settings used by GetSetRetryQuery.
            return new SqlQuery(_qRunningTimeoutRecover)
                .AddParameter(ServiceInstanceID, QueueConfig.ServiceInstanceID)
                .AddParameter(SystemNow, SystemTime.UtcNow)
                .AddParameter(BatchSize, batchSize)
                .AddParameter(ExpectedStatus, BackgroundTaskStatus.Running)
                .AddParameter(Status, BackgroundTaskStatus.Ready)
                .AddParameter(RetryOffsetSeconds, QueueConfig.RetryOffset.TotalSeconds)
                .AddParameter(RetryBase, QueueConfig.RetryBase)
                .AddParameter(MaxRetries, QueueConfig.MaxRetries);
        }

        private SqlQuery GetTasksCountPerStatusQuery(Guid correlationId)
        {
            // Counts every task sharing the correlation id, whatever its status.
            return new SqlQuery(_qGetTasksCountPerStatus)
                .AddParameter(CorrelationId, correlationId);
        }
    }
}
