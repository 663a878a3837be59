/*
 * Extends the core unit of work so that each pair of connection string and DbContext type gets one
 * cached context, built on the unit's own connection and joined to its transaction when there is
 * one. GetDbContext and GetDbContextAsync fill the cache on first request. SaveChangesAsync saves
 * every cached context, and Dispose releases them. When this unit is nested in an outer EF unit,
 * InitializeFromOuterOuw can reuse the outer unit's contexts that sit on the same connection,
 * attaching them to this unit's transaction when needed.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Storage;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore.Transactions;

/// <summary>
/// EF/Core implementation of <see cref="IUnitOfWork"/> implementation
/// </summary>
public class EFUnitOfWork : UnitOfWork, IEFUnitOfWork
{
    /// <summary>
    /// Used only by CreateNewDbContext, so subclasses can replace either the factory or the hook.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;
    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    protected internal readonly Dictionary<DbContextKey, DbContextData> _dbContexts = new();

    /// <summary>
    /// Connections that no DbContext hands in are opened as SQL Server connections; the config is
    /// kept as the "EFUnitOfWorkConfig" property, where IsReusableForDbContext reads it.
    /// </summary>
    public EFUnitOfWork(ITransactionStrategy transactionStrategy,
        IUnitOfWorkOptions options,
        IDbContextFactory? dbContextFactory = null,
        EFUnitOfWorkConfig? config = null)
        : base(SqlClientFactory.Instance, transactionStrategy, options,
            new Dictionary<string, object?> { ["EFUnitOfWorkConfig"] = config })
    {
        _dbContextFactory = dbContextFactory ?? new DefaultDbContextFactory();
    }

    /// <summary>
    /// <inheritdoc cref="IUnitOfWork.GetDbContextAsync{TDbContext}(string, CancellationToken)"/>
    /// </summary>
    /// <param name="connectionString">The connection string</param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task<TDbContext> GetDbContextAsync<TDbContext>(string connectionString, CancellationToken ct = default)
        where TDbContext : DbContext
    {
        // The key holds both the string and typeof(TDbContext): one type on two strings, or two
        // types on one string, gives separate contexts.
        var contextKey = new DbContextKey(connectionString, typeof(TDbContext));
        if (!_dbContexts.TryGetValue(contextKey, out DbContextData? dbcontextData))
        {
            // The connection data comes from the base unit for this connection string, so the new
            // context shares the unit's connection.
            DbConnectionData dbConnectionData = await GetDbConnectionDataAsync(connectionString, ct);
            TDbContext dbContext = CreateNewDbContext<TDbContext>(dbConnectionData);
            // Without this the context's commands would not be tied to the unit's open
            // transaction.
            if (dbConnectionData.Transaction != null)
                dbContext.Database.UseTransaction(dbConnectionData.Transaction);

            // ownDbContext is true, so disposing this unit also disposes the context.
            _dbContexts[contextKey] = dbcontextData = new DbContextData(dbContext, true);
        }

        // The cast holds because the key includes the requested type.
        return (TDbContext)dbcontextData!.DbContext;
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public TDbContext GetDbContext<TDbContext>(string connectionString)
        where TDbContext : DbContext
    {
        // Synchronous twin of GetDbContextAsync over the same cache, so mixing the two returns the
        // same instance.
        var contextKey = new DbContextKey(connectionString, typeof(TDbContext));
        if (!_dbContexts.TryGetValue(contextKey, out DbContextData? dbcontextData))
        {
            DbConnectionData dbConnectionData = GetDbConnectionData(connectionString);
            TDbContext dbContext = CreateNewDbContext<TDbContext>(dbConnectionData);
            if (dbConnectionData.Transaction != null)
                dbContext.Database.UseTransaction(dbConnectionData.Transaction);

            _dbContexts[contextKey] = dbcontextData = new DbContextData(dbContext, true);
        }

        return (TDbContext)dbcontextData!.DbContext;
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    public override async Task SaveChangesAsync(CancellationToken ct = default)
    {
        // Contexts are saved one by one in dictionary order; an exception stops the loop, and
        // later contexts stay unsaved.
        foreach (DbContextData dbContextData in _dbContexts.Values)
            await dbContextData.DbContext.SaveChangesAsync(ct);
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Contexts created here are disposed; contexts borrowed from an outer unit only get their
        // earlier transaction back. This runs before the base class disposal.
        if (disposing)
        {
            foreach (DbContextData dbContextData in _dbContexts.Values)
                dbContextData.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    protected override void InitializeFromOuterOuw(UnitOfWork outerUow)
    {
        // The base runs first, because the loop below reads _connections.
        base.InitializeFromOuterOuw(outerUow);

        var currenEFUow = outerUow as EFUnitOfWork;
        if (currenEFUow is not null)
        {
            // An outer context is reused only if this unit has connection data for its string,
            // that data is reusable, and the context runs on that same DbConnection object.
            foreach (DbContextKey contextKey in currenEFUow._dbContexts.Keys)
            {
                DbConnectionData dbConnectionData;
                if (_connections.TryGetValue(contextKey.ConnectionString, out dbConnectionData!)
                    && IsReusableForDbContext(dbConnectionData, out bool needsConfiguration)
                    && currenEFUow._dbContexts.TryGetValue(contextKey, out DbContextData dbcontextData)
                    && dbConnectionData.Connection == dbcontextData.DbContext.GetDbConnection())
                {
                    // The strategy sets up the connection, and then the attaching constructor
                    // switches the outer context to the new transaction, keeping its previous one
                    // so that Dispose can restore it.
                    if (needsConfiguration)
                    {
                        // Setup for new connectionData, from dbcontextData, as the DbContext is not yet attached to the transaction.
                        _transactionStrategy.SetupConnection(dbConnectionData);
                        _dbContexts[contextKey] = new DbContextData(dbcontextData.DbContext, dbConnectionData.Transaction!);
                    }
                    else
                    {
                        // The connection is already configured, so the context is shared as it is;
                        // ownDbContext is false, so the outer unit keeps ownership.
                        _dbContexts[contextKey] = new DbContextData(dbcontextData.DbContext);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overridable hook; by default it delegates to the injected or default factory.
    /// </summary>
    protected virtual TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
        where TDbContext : DbContext
    {
        return _dbContextFactory.CreateNewDbContext<TDbContext>(dbConnectionData);
    }

    /// <summary>
    /// <inheritdoc/>
    /// </summary>
    protected bool IsReusableForDbContext(DbConnectionData dbConnectionData, out bool needsConfiguration)
    {
        // An already configured connection is reusable without setup. Otherwise,
        // needsConfiguration is set only if RequiresNew is used, ambient transactions are off, no
        // transaction exists yet and the config flag is on. Example: RequiresNew, no ambient
        // transaction, a null Transaction and the flag true returns true with needsConfiguration
        // true; with the flag false it returns false, so no outer context is reused.
        needsConfiguration = false;

        if (_transactionStrategy.IsConnectionDataConfigured(dbConnectionData))
            return true;

        return needsConfiguration = Options.TransactionOption == TransactionOption.RequiresNew
                                && !_transactionStrategy.UseAmbientTransactions
                                && dbConnectionData.Transaction == null
                                && TryGetPropertyValue("EFUnitOfWorkConfig", out EFUnitOfWorkConfig? config)
                                && config.TransactionAttachOnDbContextEnabled;
    }
}
