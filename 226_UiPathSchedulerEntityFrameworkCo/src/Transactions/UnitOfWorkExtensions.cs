using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore.Transactions;

/// <summary>
/// EF favor of <see cref="IUnitOfWork"/> extension
/// </summary>
public static class UnitOfWorkExtensions
{
    /// <summary>
    /// <inheritdoc cref="IUnitOfWork.GetDbContextAsync{TDbContext}(string, CancellationToken)"/>
    /// </summary>
    /// <param name="uow">The unit of work instance</param>
    /// <param name="connectionString"><inheritdoc cref="IUnitOfWork.GetDbContextAsync{TDbContext}(string, CancellationToken)" path="param[@name='connectionString']"/></param>
    /// <param name="ct"><inheritdoc cref="IUnitOfWork.GetDbContextAsync{TDbContext}(string, CancellationToken)" path="param[@name='ct']"/></param>
    /// <example>
    /// <code>
    /// MyDbContext dbCtx = await uow.GetDbContextAsync{MyDbContext}(connectionString);
    /// </code>
    /// </example>
    public static async Task<TDbContext> GetDbContextAsync<TDbContext>(this IUnitOfWork uow, string connectionString, CancellationToken ct = default)
        where TDbContext : DbContext
    {
        if (uow is null)
            throw new ArgumentNullException(nameof(uow));

        // DbContext access needs the EF unit of work; other IUnitOfWork implementations are
        // rejected instead of returning nothing.
        if (uow is not IEFUnitOfWork efUow)
            throw new ArgumentException($"{uow.GetType().FullName} does not support accessing DbContext instances");

        return await efUow.GetDbContextAsync<TDbContext>(connectionString, ct);
    }

    /// <summary>
    /// <inheritdoc cref="IUnitOfWork.GetDbContextAsync{TDbContext}(string, CancellationToken)"/>
    /// </summary>
    /// <param name="uow">The unit of work instance</param>
    /// <param name="connectionString"><inheritdoc cref="IUnitOfWork.GetDbContext{TDbContext}(string)" path="param[@name='connectionString']"/></param>
    /// <example>
    /// <code>
    /// MyDbContext db = uow.GetDbContext{MyDbContext}(connectionString);
    /// </code>
    /// </example>
    public static TDbContext GetDbContext<TDbContext>(this IUnitOfWork uow, string connectionString)
        where TDbContext : DbContext
    {
        if (uow is null)
            throw new ArgumentNullException(nameof(uow));

        if (uow is not IEFUnitOfWork efUow)
            throw new ArgumentException($"{uow.GetType().FullName} does not support accessing DbContext instances");

        return efUow.GetDbContext<TDbContext>(connectionString);
    }

    public static async Task UseDbContextConnectionAsync(this IUnitOfWork uow, DbContext dbContext, string connectionString, CancellationToken ct = default)
    {
        // Passes on the context's current transaction too, so work done through the unit of work
        // joins it; that transaction is null when none is open.
        var dbConnectionData = new DbConnectionData(dbContext.GetDbConnection(), dbContext.GetDbTransaction());
        // Unlike the other extensions here, uow is not checked for null first.
        await uow.UseConnectionDataAsync(dbConnectionData, connectionString, ct);
    }

    public static void UseDbContextConnection(this IUnitOfWork uow, DbContext dbContext, string connectionString)
    {
        var dbConnectionData = new DbConnectionData(dbContext.GetDbConnection(), dbContext.GetDbTransaction());
        uow.UseConnectionData(dbConnectionData, connectionString);
    }

    /// <summary>
    /// Calls the <see cref="DbContext.SaveChanges()">SaveChanges</see> method of each DbContext
    /// </summary>
    /// <param name="uow">The unit of work</param>
    /// <param name="ct">CancellationToken</param>
    /// <exception cref="ArgumentNullException">if <paramref name="uow"/> is null</exception>
    /// <exception cref="ArgumentException">if the uow is not EFUnitOfWork</exception>
    public static async Task SaveChangesAsync(this IUnitOfWork uow, CancellationToken ct = default)
    {
        if (uow is null)
            throw new ArgumentNullException(nameof(uow));

        // Only the EF unit of work tracks contexts, so no other implementation can save them.
        if (uow is not IEFUnitOfWork efUow)
            throw new ArgumentException($"{uow.GetType().FullName} does not support accessing DbContext instances");

        await efUow.SaveChangesAsync(ct);
    }
}
