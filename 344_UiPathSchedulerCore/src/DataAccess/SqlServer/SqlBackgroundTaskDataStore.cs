/*
 * Stores and updates task data rows for one background task queue in SQL Server. Every database
 * call first awaits a lazily built TaskDataQueries object, which probes the CreationTime column
 * type on first use. Writes go through a transaction from the unit-of-work execution strategy,
 * while a lookup by id runs outside one. The update methods report success as "at least one row
 * affected". The store also creates new task ids, either from a database expression or locally. It
 * decides per handler type whether task data should be persisted at all, using a cached handler
 * registration lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.DataAccess.Queries;
using UiPath.Scheduler.Core.Exceptions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Threading;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.DataAccess.SqlServer
{
    public class SqlBackgroundTaskDataStore<TTask, TTaskData>
        : IBackgroundTaskDataStore<TTask>
            where TTask : class, IBackgroundTaskInfo, new()
            where TTaskData : class, ITaskDataInfo, new()
    {
        private readonly ISqlQueryExecutor _queryExecutor;
        private readonly IUnitOfWorkExecutionStrategy _executionStrategy;
        private readonly IBackgroundTaskServices _services;

        private readonly AsyncLazy<TaskDataQueries> _taskDataQueries;
        private IDictionary<string, IDbTypeInfo> _dateTimeColumnTypes;
        private readonly Type _tenantKeyType;

        public SqlBackgroundTaskDataStore(
            IBackgroundTaskQueueConfig queueConfig,
            ISqlObject taskDataStoreObject,
            ISqlQueryExecutor queryExecutor,
            IBackgroundTaskServices services,
            IEnumerable<ITvpSqlObject> taskDataStreamValueTypes)
        {
            // A queue with TaskDataEnabled must supply a store object, or construction fails with
            // ConfigurationException. With TaskDataEnabled false, a null store object passes this
            // check.
            if (queueConfig.TaskDataEnabled && taskDataStoreObject == null)
            {
                throw new ConfigurationException($"Queue {queueConfig.QueueName} must provide a store configuration where TaskDataEnabled is true", null);
            }

            QueueConfig = queueConfig;
            TaskDataStoreObject = taskDataStoreObject;

            _queryExecutor = queryExecutor;
            _services = services;
            // When the services supply no execution strategy, a default one over the services'
            // unit-of-work provider is used.
            _executionStrategy = services.UnitOfWorkExecutionStrategy
                                 ?? new DefaultUnitOfWorkExecutionStrategy(services.UnitOfWorkProvider);

            // The first await triggers the column-type probe and query construction. Later awaits
            // reuse the same TaskDataQueries instance.
            _taskDataQueries = new AsyncLazy<TaskDataQueries>(async () =>
            {
                if (_dateTimeColumnTypes == null)
                {
                    // The probe result is kept in the field. The CreationTime indexer below throws
                    // if the probe returned no entry under that name.
                    _dateTimeColumnTypes = await UtilityQueries.DetermineDateTimeColumnTypesAsync(
                        _queryExecutor,
                        TaskDataStoreObject.FullyQualifiedObjectName,
                        new[] {"CreationTime"});
                }

                return new TaskDataQueries(taskDataStoreObject, _dateTimeColumnTypes["CreationTime"]);
            });

            // The generic argument of the first ITaskDataInfo<> interface on TTaskData becomes the
            // tenant key type. For example, ITaskDataInfo<Guid> gives Guid, which AsNotNull then
            // converts tenant ids to.
            var taskDataInfos = typeof(TTaskData).GetMatchingGenericInterfaces(typeof(ITaskDataInfo<>));
            _tenantKeyType = taskDataInfos[0].GetGenericArguments()[0];
        }

        public IBackgroundTaskQueueConfig QueueConfig { get; }
        public ISqlObject TaskDataStoreObject { get; }

        public async Task<ITaskDataInfo> GetAsync(Guid id, CancellationToken ct = default(CancellationToken))
        {
            var query = (await _taskDataQueries).GetByIdQuery(id);
            // A read by id, with no transaction.
            return await _queryExecutor.LoadAsync<TTaskData>(query, ct);
        }

        public async Task<Guid> CreateAsync(ITaskDataInfo taskData, CancellationToken ct = default(CancellationToken))
        {
            var queries = await _taskDataQueries;
            var query = queries.CreateQuery(taskData);
            // The insert returns the new id as a nullable scalar inside a transaction.
            var id = await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.ExecuteScalarAsync<Guid>(query, ct),
                ct: ct);

            if (!id.HasValue)
            {
                // Unlike the awaiter store, which stores Guid.Empty, a missing id here is an
                // error. In that case the task data object is left without an id.
                throw new NotSupportedException("Invalid task unique id");
            }

            var uid = id.Value;
            // The generated id is written back onto the caller's object as well as returned.
            taskData.SetId(uid);

            return uid;
        }

        public async Task<ITaskDataInfo> TrySetStartedAsync(Guid id, CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.TrySetStartedQuery(id);
            // The updated row is loaded back as TTaskData inside the transaction.
            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.LoadAsync<TTaskData>(query, ct),
                ct: ct);
        }

        public async Task<bool> UpdateResultAsync(
            Guid id,
            TaskResultStatus resultStatus,
            string resultValue,
            CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.UpdateResultQuery(id, resultStatus, resultValue);
            return await _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    int modified = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                    // The update succeeds only if the statement affected one or more rows. Zero
                    // affected rows returns false rather than throwing.
                    return 0 < modified;
                },
                ct: ct);
        }

        public async Task<bool> UpdateArgumentsAsync(Guid id, string arguments, CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.UpdateArgumentsQuery(id, arguments);
            return await _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    int modified = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                    return 0 < modified;
                },
                ct: ct);
        }

        public async Task<bool> UpdateReferenceAsync(Guid id, string reference, CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.UpdateReferenceQuery(id, reference);
            return await _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    int modified = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                    return 0 < modified;
                },
                ct: ct);
        }

        public async Task<bool> UpdateTaskFlowIdAsync(Guid id, Guid? taskFlowId, CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.UpdateTaskFlowIdQuery(id, taskFlowId);
            return await _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    int modified = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                    return 0 < modified;
                },
                ct: ct);
        }

        public async Task<bool> SetCancellationRequestedAsync(Guid id, CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            var query = taskDataQueries.SetCancellationRequestedQuery(id);
            return await _executionStrategy.ExecuteWithTransactionAsync(
                async _ =>
                {
                    int modified = await _queryExecutor.ExecuteNonQueryAsync(query, ct);
                    return 0 < modified;
                },
                ct: ct);
        }

        public async Task<Guid?> TrySetExternalTaskCompleteAsync(
            string externalReference,
            KeyValue tenantId,
            TaskResultStatus resultStatus,
            string resultValue,
            CancellationToken ct = default(CancellationToken))
        {
            var taskDataQueries = await _taskDataQueries;
            // The external reference and the tenant id converted to the key type together pick the
            // row. The status and value are written to that row.
            var query = taskDataQueries.TrySetExternalTaskCompleteQuery(
                                   externalReference,
                                   tenantId.AsNotNull(_tenantKeyType),
                                   resultStatus,
                                   resultValue);

            // The nullable Guid from the scalar is returned unchanged, so null reaches the caller
            // as is.
            return await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.ExecuteScalarAsync<Guid>(query, ct),
                ct: ct);
        }

        public async Task<bool> DeleteAsync(Guid taskId, CancellationToken ct = default(CancellationToken))
        {
            var queries = await _taskDataQueries;
            var query = queries.DeleteByIdQuery(taskId);

            // Runs inside a transaction. The method returns true when one or more rows were
            // deleted.
            int modified = await _executionStrategy.ExecuteWithTransactionAsync(
                               async _ => await _queryExecutor.ExecuteNonQueryAsync(query, ct),
                               ct: ct);

            return 0 < modified;
        }

        public async Task<Guid> GetNewTaskIdAsync(CancellationToken ct = default(CancellationToken))
        {
            // When the store object defines no new-id expression (null, empty or whitespace), the
            // id is generated locally and the database is not queried.
            if (string.IsNullOrWhiteSpace(TaskDataStoreObject.NewIdExpression))
            {
                return Guid.NewGuid();
            }

            var queries = (await _taskDataQueries);
            var query = queries.GetNewIdQuery();

            var guid = await _executionStrategy.ExecuteWithTransactionAsync(
                _ => _queryExecutor.ExecuteScalarAsync<Guid>(query, ct),
                ct: ct);

            // If the id query returns null, a locally generated Guid is used instead.
            return guid ?? Guid.NewGuid();
        }

        public bool ShouldPersist(string handlerType)
        {
            // Registrations are cached by handler type string, so the handler factory is asked
            // once per name. It is told not to throw for an unregistered handler.
            var backgroundTaskHandlerRegistration = BackgroundTaskHandlerResolutionCache.GetOrAdd(
                handlerType,
                ht => _services.HandlerFactory.GetHandlerRegisteredType(
                    new ComponentResolutionArgs(ht, null),
                    throwNotRegistered: false));

            // A missing registration, or one whose TaskDataPersist has no value, defaults to
            // persisting. Only an explicit false skips it.
            return backgroundTaskHandlerRegistration?.TaskDataPersist ?? true;
        }
    }
}
