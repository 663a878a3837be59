/*
 * Entity Framework unit of work that keeps one DbContext per connection string and context type in
 * _dbContexts. The GetDbContext methods fetch the connection data from the base unit of work,
 * build a context through the factory, enlist it in that connection's transaction and cache it as
 * owned. SaveChangesAsync saves every cached context, and Dispose releases each one through
 * DbContextData. When nested in an outer EFUnitOfWork, InitializeFromOuterOuw reuses the outer
 * contexts that sit on the same connection object. Those contexts are borrowed and never disposed
 * here.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public partial class EFUnitOfWork : UnitOfWork, IEFUnitOfWork
    {
        private readonly IDbContextFactory _dbContextFactory;

        /// <summary>
        /// Contexts added by the GetDbContext methods are owned by this unit of work. Contexts
        /// added by InitializeFromOuterOuw are not owned.
        /// </summary>
        protected internal readonly Dictionary<DbContextKey, DbContextData> _dbContexts = new Dictionary<DbContextKey, DbContextData>();

        /// <summary>
        /// Connections that no DbContext hands in are opened as SQL Server connections; without a
        /// factory, contexts come from DefaultDbContextFactory. The config is kept as the
        /// "EFUnitOfWorkConfig" property, where IsReusableForDbContext reads it.
        /// </summary>
        public EFUnitOfWork(ITransactionStrategy transactionStrategy,
            IUnitOfWorkOptions options,
            IDbContextFactory dbContextFactory = null,
            EFUnitOfWorkConfig config = null)
            : base(SqlClientFactory.Instance, transactionStrategy, options,
                new Dictionary<string, object> { [nameof(EFUnitOfWorkConfig)] = config })
        {
            _dbContextFactory = dbContextFactory ?? new DefaultDbContextFactory();
        }

        public async Task<TDbContext> GetDbContextAsync<TDbContext>(string connectionString, CancellationToken ct = default(CancellationToken))
                    where TDbContext : DbContext
        {
            var dbContextKey = new DbContextKey(connectionString, typeof(TDbContext));
            // A cache hit returns the same instance again. The same connection string with another
            // context type gets a separate entry and a separate context.
            if (!_dbContexts.TryGetValue(dbContextKey, out var dbContextData))
            {
                var dbConnectionData = await GetDbConnectionDataAsync(connectionString, ct);
                var newDbContext = CreateNewDbContext<TDbContext>(dbConnectionData);

                // Enlists the new context in the connection's existing transaction, so its
                // SaveChanges runs inside it.
                if (dbConnectionData.Transaction != null)
                {
                    newDbContext.Database.UseTransaction(dbConnectionData.Transaction);
                }

                // Ownership is true, so disposing this unit of work disposes the context.
                _dbContexts[dbContextKey] = dbContextData = new DbContextData(newDbContext, true);
            }

            return (TDbContext)dbContextData.DbContext;
        }

        public TDbContext GetDbContext<TDbContext>(string connectionString)
            where TDbContext : DbContext
        {
            var dbContextKey = new DbContextKey(connectionString, typeof(TDbContext));
            if (!_dbContexts.TryGetValue(dbContextKey, out var dbContextData))
            {
                var dbConnectionData = GetDbConnectionData(connectionString);
                var newDbContext = CreateNewDbContext<TDbContext>(dbConnectionData);

                if (dbConnectionData.Transaction != null)
                {
                    newDbContext.Database.UseTransaction(dbConnectionData.Transaction);
                }

                _dbContexts[dbContextKey] = dbContextData = new DbContextData(newDbContext, true);
            }

            return (TDbContext)dbContextData.DbContext;
        }

        public override async Task SaveChangesAsync(CancellationToken ct = default(CancellationToken))
        {
            // Saves run one after another, and an exception stops the loop, leaving the remaining
            // contexts unsaved.
            foreach (var dbContextData in _dbContexts.Values)
            {
                await dbContextData.DbContext.SaveChangesAsync(ct);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // DbContextData.Dispose restores any attached transaction and disposes only the
                // contexts it owns.
                foreach (var dbContextData in _dbContexts.Values)
                {
                    dbContextData.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after the base initialization. An outer context is reused only when its connection
        /// string is in _connections, the connection is reusable, and the context runs on the very
        /// same DbConnection object.
        /// </summary>
        protected override void InitializeFromOuterOuw(UnitOfWork outerUow)
        {
            base.InitializeFromOuterOuw(outerUow);
            var outerEfUow = outerUow as EFUnitOfWork;

            if (outerEfUow != null)
            {
                foreach (var outerKey in outerEfUow._dbContexts.Keys)
                {
                    if (_connections.TryGetValue(outerKey.ConnectionString, out var dbConnectionData))
                    {
                        if (IsReusableForDbContext(dbConnectionData, out var needsConfiguration))
                        {
                            if (outerEfUow._dbContexts.TryGetValue(outerKey, out var outerDbContextData))
                            {
                                if (dbConnectionData.Connection == outerDbContextData.DbContext.GetDbConnection())
                                {
                                    if (needsConfiguration)
                                    {
                                        // The connection is configured first, then the outer
                                        // context is switched to the resulting transaction until
                                        // the wrapper is disposed.
                                        _transactionStrategy.SetupConnection(dbConnectionData);
                                        _dbContexts[outerKey] = new DbContextData(
                                            outerDbContextData.DbContext,
                                            dbConnectionData.Transaction
                                        );
                                    }
                                    else
                                    {
                                        // The connection is already set up, so the outer context
                                        // is shared as it stands, and ownership is false so the
                                        // outer unit of work keeps it.
                                        _dbContexts[outerKey] = new DbContextData(
                                            outerDbContextData.DbContext,
                                            false
                                        );
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected virtual TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData) where TDbContext : DbContext
        {
            return _dbContextFactory.CreateNewDbContext<TDbContext>(dbConnectionData);
        }

        /// <summary>
        /// Returns true with needsConfiguration false when the strategy reports the connection as
        /// configured. Otherwise it returns true, with needsConfiguration also true, only for
        /// RequiresNew without ambient transactions, with no transaction yet and with attach
        /// enabled in the stored config. EFUnitOfWorkConfig rejects an enabled attach, so that
        /// second branch gives false for configs it builds.
        /// </summary>
        protected bool IsReusableForDbContext(DbConnectionData dbConnectionData, out bool needsConfiguration)
        {
            needsConfiguration = false;
            if (_transactionStrategy.IsConnectionDataConfigured(dbConnectionData))
                return true;

            return needsConfiguration = Options.TransactionOption == TransactionOption.RequiresNew
                && !_transactionStrategy.UseAmbientTransactions
                && dbConnectionData.Transaction == null
                && TryGetPropertyValue<EFUnitOfWorkConfig>(nameof(EFUnitOfWorkConfig), out var eFUnitOfWorkConfig)
                && eFUnitOfWorkConfig.TransactionAttachOnDbContextEnabled;

        }
    }
}
