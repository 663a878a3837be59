/*
 * Reads and updates awaiter rows in SQL Server. Each method first awaits a lazily built
 * TaskAwaiterQueries object, asks it for a query, and runs that query through the shared executor.
 * Queries that change state, and the completion check, run inside a transaction from the
 * unit-of-work execution strategy, while plain reads do not. Tenant ids are converted to the
 * tenant key type declared by TTaskData. Continuation and result rows are loaded as runtime-built
 * generic types closed over that same key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.DataAccess.Queries;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.Core.Threading;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.DataAccess.SqlServer
{
    public class SqlBackgroundTaskAwaiterStore<TTaskData, TAwaiter>
        : IBackgroundTaskAwaiterStore<TAwaiter>
            where TTaskData : class, ITaskDataInfo, new()
            where TAwaiter : class, IAwaiterInfo, new()
    {
        private readonly ISqlQueryExecutor _queryExecutor;
        private readonly IUnitOfWorkExecutionStrategy _executionStrategy;
        /// <summary>
        /// Built once, on first await. That first call pays a database round-trip to probe the
        /// CreationTime column type before any awaiter query can be composed.
        /// </summary>
        private readonly AsyncLazy<TaskAwaiterQueries> _taskAwaiterQueries;
        /// <summary>
        /// Not readonly because the lazy factory fills it in. After that the probed column types
        /// are reused instead of queried again.
        /// </summary>
        private IDictionary<string, IDbTypeInfo> _dateTimeColumnTypes;
        private readonly Type _tenantKeyType;
        private readonly Type _continuationTypeInfoType;
        private readonly Type _taskResultInfoType;

        public SqlBackgroundTaskAwaiterStore(
            ISqlObject awaiterStoreObject,
            ISqlObject taskDataStoreObject,
            ISqlQueryExecutor queryExecutor,
            bool strictTenancyFiltering,
            IBackgroundTaskServices services)
        {
            _queryExecutor = queryExecutor;
            // When the services supply no execution strategy, a default one over the services'
            // unit-of-work provider is used.
            _executionStrategy = services.UnitOfWorkExecutionStrategy
                                 ?? new DefaultUnitOfWorkExecutionStrategy(services.UnitOfWorkProvider);

            _taskAwaiterQueries = new AsyncLazy<TaskAwaiterQueries>(async () =>
            {
                if (_dateTimeColumnTypes == null)
                {
                    // Only CreationTime is probed. The indexer below throws if the returned
                    // dictionary has no entry under that name.
                    _dateTimeColumnTypes = await UtilityQueries.DetermineDateTimeColumnTypesAsync(
                        _queryExecutor,
                        awaiterStoreObject.FullyQualifiedObjectName,
                        new[] {"CreationTime"});
                }

                return new TaskAwaiterQueries(
                    awaiterStoreObject,
                    taskDataStoreObject,
                    _dateTimeColumnTypes["CreationTime"],
                    strictTenancyFiltering);
            });

            // The tenant key type is the generic argument of the first matching ITaskDataInfo<>
            // interface on TTaskData. For example, ITaskDataInfo<int> gives int. That choice fixes
            // the conversion used for every tenant id in this store.
            var taskDataInfos = typeof(TTaskData).GetMatchingGenericInterfaces(typeof(ITaskDataInfo<>));
            _tenantKeyType = taskDataInfos[0].GetGenericArguments()[0];

            // With an int key these become TaskContinuationInfo<int> and TaskResultInfo<int>. They
            // are passed to the executor as runtime types because the methods return interfaces
            // that cannot be instantiated.
            _continuationTypeInfoType = typeof(TaskContinuationInfo<>)
                .MakeGenericType(_tenantKeyType);

            _taskResultInfoType = typeof(TaskResultInfo<>)
                .MakeGenericType(_tenantKeyType);
        }

        public async Task<IAwaiterInfo> GetAsync(Guid id, CancellationToken ct = default(CancellationToken))
        {
            // A plain read with no transaction.
            var query = (await _taskAwaiterQueries).GetByIdQuery(id);
            return await _queryExecutor.LoadAsync<TAwaiter>(query, ct);
        }

        public Task<Guid> CreateAsync(IAwaiterInfo awaiter, CancellationToken ct = default(CancellationToken))
        {
            return _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    // The query is built inside the transaction callback, so the lazy
                    // initialization and the insert both happen under the strategy.
                    var query = (await _taskAwaiterQueries).CreateQuery(awaiter);
                    Guid? id = await _queryExecutor.ExecuteScalarAsync<Guid>(query, ct);
                    // A null scalar becomes Guid.Empty rather than an exception. That Guid.Empty
                    // is stored on the awaiter and returned to the caller.
                    awaiter.SetId(id ?? Guid.Empty);
                    return awaiter.Id;
                },
                ct: ct);
        }

        public async Task<IAwaiterInfo> TrySetAwaiterStatusAsync(
            Guid awaiterId,
            AwaiterStatus awaiterStatus,
            CancellationToken ct = default(CancellationToken))
        {
            var queries = (await _taskAwaiterQueries);
            // The query is built before the transaction starts. Only the load that returns the
            // updated awaiter runs inside it.
            var query = queries.TrySetAwaiterStatusQuery(awaiterId, awaiterStatus);

            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadAsync<TAwaiter>(query, ct),
                ct: ct);
        }

        public async Task<IList<IAwaiterInfo>> TrySetReadyOrFinalAsync(
            Guid awaitedId,
            KeyValue tenantId,
            TaskResultStatus resultStatus,
            CancellationToken ct = default(CancellationToken))
        {
            // A result status without continuation options returns an empty list at once, without
            // loading queries or touching the database.
            var continuationOptions = (resultStatus).ToContinuationOptions();
            if (!continuationOptions.HasValue)
            {
                return Array.Empty<IAwaiterInfo>();
            }

            var queries = (await _taskAwaiterQueries);
            // AsNotNull converts the caller's tenant id to the key type found in the constructor
            // before it goes into the query.
            var query = queries.TrySetReadyOrFinalQuery(awaitedId, tenantId.AsNotNull(_tenantKeyType), continuationOptions.Value);

            var result = await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadListAsync<TAwaiter, IAwaiterInfo>(query, ct),
                ct: ct);

            return result;
        }

        public async Task<IAwaiterInfo> TrySetGroupReadyOrFinalAsync(
            Guid groupId,
            AwaiterType awaiterType,
            CancellationToken ct = default(CancellationToken))
        {
            // The Task awaiter type is rejected here and gets null without any query. Only the
            // other awaiter types reach the group query.
            if (awaiterType == AwaiterType.Task)
            {
                return null;
            }

            var queries = (await _taskAwaiterQueries);
            var query = queries.TrySetGroupReadyOrFinalQuery(groupId, awaiterType);

            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadAsync<TAwaiter>(query, ct),
                ct: ct);
        }

        public async Task<ITaskContinuationInfo> SetReadyAwaiterAsCompletedAsync(Guid awaiterId, CancellationToken ct = default(CancellationToken))
        {
            var queries = (await _taskAwaiterQueries);
            var query = queries.SetReadyAwaiterAsCompletedQuery(awaiterId);

            // The row is materialized as TaskContinuationInfo<TKey> and returned through the
            // ITaskContinuationInfo interface.
            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadAsync<ITaskContinuationInfo>(query, _continuationTypeInfoType, ct),
                ct: ct);
        }

        public async Task<IList<ITaskResultInfo>> GetTriggeringTasksAsync(
            Guid taskId,
            KeyValue tenantId,
            CancellationToken ct = default(CancellationToken))
        {
            var query = (await _taskAwaiterQueries).GetTriggeringTasksQuery(taskId, tenantId.AsNotNull(_tenantKeyType));
            // No transaction is used. Rows load as TaskResultInfo<TKey> for the tenant-converted
            // id.
            return await _queryExecutor.LoadListAsync<ITaskResultInfo>(query, _taskResultInfoType, ct);
        }

        public async Task<ITaskDataInfo> CheckAwaitedCompletionAsync(
            string awaitedIdentifier,
            TaskItemType awaitedType,
            KeyValue tenantId,
            CancellationToken ct = default(CancellationToken))
        {
            var queries = (await _taskAwaiterQueries);
            var query = queries.CheckAwaitedCompletionQuery(awaitedIdentifier, awaitedType, tenantId.AsNotNull(_tenantKeyType));

            // Unlike the other reads, the completion check runs inside a transaction. Its row is
            // loaded as the concrete TTaskData type.
            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadAsync<TTaskData>(query, ct),
                ct: ct);
        }

        public async Task<IList<ITaskContinuationInfo>> GetPendingFlowInitializersAsync(
            Guid taskFlowId,
            CancellationToken ct = default(CancellationToken))
        {
            var query = (await _taskAwaiterQueries).GetPendingFlowInitializersQuery(taskFlowId);
            // A plain read, loaded as a list of TaskContinuationInfo<TKey>.
            return await _queryExecutor.LoadListAsync<ITaskContinuationInfo>(query, _continuationTypeInfoType, ct);
        }
    }
}
