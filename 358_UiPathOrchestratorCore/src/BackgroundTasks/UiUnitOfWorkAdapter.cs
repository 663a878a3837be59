using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// A scheduler unit of work that is a unit of work of the framework: it begins one with the
    /// same transaction and isolation level, and completes and disposes it with itself. The
    /// database connections the scheduler runs its statements on are those the data layer hands
    /// in for each connection string.
    /// </summary>
    public class UiUnitOfWorkAdapter : IUnitOfWork
    {
        private readonly Abp.Domain.Uow.IUnitOfWorkCompleteHandle _handle;
        private readonly Dictionary<string, DbConnectionData> _connections = new Dictionary<string, DbConnectionData>();
        private readonly List<Func<Task>> _onCompleted = new List<Func<Task>>();

        public UiUnitOfWorkAdapter(Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager, IUnitOfWorkOptions options)
        {
            Options = options;
            _handle = unitOfWorkManager.Begin(new Abp.Domain.Uow.UnitOfWorkOptions
            {
                IsTransactional = options.TransactionOption != TransactionOption.None && options.TransactionOption != TransactionOption.Suppress,
                Scope = options.TransactionOption switch
                {
                    TransactionOption.RequiresNew => TransactionScopeOption.RequiresNew,
                    TransactionOption.Suppress => TransactionScopeOption.Suppress,
                    _ => TransactionScopeOption.Required
                },
                IsolationLevel = options.IsolationLevel
            });
        }

        public IUnitOfWorkOptions Options { get; }

        public IUnitOfWork OuterUow => null;

        public bool IsCompleted { get; private set; }

        public Task<DbConnectionData> GetDbConnectionDataAsync(string connectionString, CancellationToken ct = default)
            => Task.FromResult(GetDbConnectionData(connectionString));

        public DbConnectionData GetDbConnectionData(string connectionString)
            => _connections.TryGetValue(connectionString, out var connectionData)
                ? connectionData
                : throw new InvalidOperationException("No database connection was handed to this unit of work for the connection string.");

        public Task UseConnectionDataAsync(DbConnectionData connectionData, string connectionString, CancellationToken ct = default)
        {
            UseConnectionData(connectionData, connectionString);
            return Task.CompletedTask;
        }

        public void UseConnectionData(DbConnectionData connectionData, string connectionString)
        {
            _connections[connectionString] = connectionData;
        }

        public async Task CompleteAsync(CancellationToken ct = default)
        {
            await _handle.CompleteAsync();
            IsCompleted = true;
            foreach (var handler in _onCompleted)
            {
                await handler();
            }
        }

        public void AddOnCompletedHandler(Action onCompleted)
            => _onCompleted.Add(() =>
            {
                onCompleted();
                return Task.CompletedTask;
            });

        public void AddOnCompletedAsyncHandler(Func<Task> onCompleted) => _onCompleted.Add(onCompleted);

        public void Dispose() => _handle.Dispose();
    }
}
